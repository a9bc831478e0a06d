using System.Windows;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.Utils;

namespace CalroVex.VelroLio.Controls
{
    /// <summary>
    /// Interface for a text box with extra functionality.
    /// </summary>
    public interface IScalarTextBox
    {
        /// <summary>
        /// Text for the text box.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Flag which is true when a capture error has occurred.
        /// </summary>
        bool HasError { get; }
    }

    /// <summary>
    /// Interface for a text box that displays a Guardian property
    /// </summary>
    public interface IValidatablePropertyTextBox
    {
        /// <summary>
        /// Flag which is true when a capture error has occurred.
        /// </summary>
        bool HasError { get; }
    }
}
