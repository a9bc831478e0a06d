using System;
using CalroVex.CommonComponents.Variables;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// Interface for a validatable property
    /// </summary>
    public interface IValidatableVariableProperty : IValidatableProperty
    {
        #region Properties
        /// <summary>
        /// The guid of the variable  
        /// </summary>
        Guid VariableGuid { get; }


        /// <summary>
        /// Boolean to set if you should truncate the data points if they are not in the limits list
        /// </summary>
        bool Truncate { get; set; }

        /// <summary>
        /// The variable's handler
        /// </summary>
        IVariablesHandler VariablesHandler { get; }
        /// <summary>
        /// The variable
        /// </summary>
        IVariableDisplay Variable { get; }
        /// <summary>
        /// The Units of the variable
        /// </summary>
        string Units { get; }
        #endregion
    }
}
