using System.ComponentModel;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// This is an interface to a validatable property that has links to multiple other properties (and it's AND'd against all of them). 
    /// It is as such useful for handling validation's involving hpr, gas, and total flow in HiRes TGA procedures.
    /// </summary>
    public interface IHPTGAFlowValidatableVariableProperty : IValidatableVariableProperty
    {
        #region Properties
        /// <summary>
        /// A flag to indicate if the gas is enabled.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// A double value of the total used in the gas mixing
        /// </summary>
        double TotalValue { get; }

        /// <summary>
        /// A double value of the max total of the gas mixing
        /// </summary>
        double MaxTotalValue { get; }

        /// <summary>
        /// This function associates another validatable properties with this property.
        /// The validatable property parameter is appended on to the list of properties
        /// which will be considered in validation of the current property...
        /// </summary>
        void AddReferenceProperty(ref IHPTGAFlowValidatableVariableProperty property);

        /// <summary>
        /// This function clears all property references from this validatable property.
        /// </summary>
        void ClearReferences();
        #endregion
    }

    /// <summary>
    /// This is an interface to a validatable gas enable property.
    /// It is useful for handling the gas enablement in HiRes TGA procedures.
    /// </summary>
    public interface IHPTGAGasEnableValidatableProperty : INotifyDataErrorInfo, System.ICloneable, CommonComponents.General.IDeepCopyableFrom, System.IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// A flag to indicate if the gas is enabled.
        /// </summary>
        bool Enabled { get; set; }

        /// <summary>
        /// Validity Properties
        /// </summary>
        bool Compatible { get; set; }

        /// <summary>
        /// Revalidate the gas enable property.
        /// </summary>
        void ReValidate();

        /// <summary>
        /// Valid Text
        /// </summary>
        string ValidText { get; }
    }
}
