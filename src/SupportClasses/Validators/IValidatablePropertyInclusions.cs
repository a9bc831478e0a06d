using System.Collections.Generic;
namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// This is an interface to a validatable property that can take "inclusions" in its validations.
    /// It is useful for handling explicit exceptions for which values are always valid - such as inclusion 
    /// of a 0 in a temperature property that otherwise has a validity range well above freezing.
    /// </summary>
    public interface IValidatablePropertyInclusions : IValidatableProperty
    {
        #region Properties
        /// <summary>
        /// Gets the property's inclusions.
        /// </summary>
        List<double> Inclusions { get; }


        /// <summary>
        /// Adds a value to the list of inclusions.
        /// </summary>
        /// <param name="value">the new included value.</param>
        void AddInclusion(double value);

        /// <summary>
        /// Removes a value from the list of inclusions.
        /// </summary>
        /// <param name="value">The removed value</param>
        void RemoveInclusion(double value);
        /// <summary>
        /// Clears the validatable property's inclusion list.
        /// </summary>
        void ClearInclusions();

        /// <summary>
        /// Sets the list of inclusions for a given validatable property - this CLEARS the list and adds
        /// provided values.
        /// </summary>
        /// <param name="values">The inclusions</param>
        void SetInclusions(List<double> values);


        #endregion
    }
}
