using System.Windows.Input;

namespace CalroVex.VelroLio
{
    /// <summary>
    /// Interface for view models that support ok and cancel buttons.
    /// </summary>
    public interface ISupportOkCancel
    {
        /// <summary>
        /// Ok button to bind to
        /// </summary>
        ICommand OkButton { get; }
        /// <summary>
        /// Cancel button to bind to.
        /// </summary>
        ICommand CancelButton { get; }

        /// <summary>
        /// Bool to return true if Results are saved
        /// </summary>
        bool SaveChanges { get; }
    }
}
