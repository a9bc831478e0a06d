using System.ComponentModel;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// Interface for a validatable property
    /// </summary>
    public interface IValidatableProperty : INotifyDataErrorInfo, System.ICloneable, CommonComponents.General.IDeepCopyableFrom, System.IDisposable, INotifyPropertyChanged

    {
        #region Properties
        /// <summary>
        /// The value of the property (external access)
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// The value of the property in double form (external access)
        /// </summary>
        double DoubleValue { get; set; }

        /// <summary>
        /// The maximum value that this variable can be. 
        /// </summary>
        double MaxValue { get; set; }

        /// <summary>
        /// The minimum value that this variable can be.  
        /// </summary>
        double MinValue { get; set; }
        
        /// <summary>
        /// Valid range text : Min To : Max units
        /// </summary>
        string ValidRangeText { get; }

        /// <summary>
        /// Validate, by forcing a re-evaluation of the value.  
        /// </summary>
        void ReValidate();

        ///<summary>
        /// Sets the precision used after a format
        /// </summary>
        int Precision { get; set; }
        
        /// <summary>
        ///  Turns on/off the formatting for the DoubleValue Setter
        ///  - true == calls format before setting the double value.
        ///  - false == valid text must be directly input into the double setter.
        /// </summary>
        bool FormatValue { get; set; }

        #endregion

    }
}
