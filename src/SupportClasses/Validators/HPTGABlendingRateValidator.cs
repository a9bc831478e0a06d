/*
 * Runs the inherited range check only while a bool enable property on the validated object is
 * true; when it is false, the value passes without any check.
 */
using System.ComponentModel.DataAnnotations;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// This class replicates the validation behavior of <see cref="HPTGABlendingFlowValidator"/>, but is enable based, rather than total flow based.
    /// </summary>
    public class HPTGABlendingRateValidator : DynamicRangeVariableValidator
    {
        private readonly string _enablePropertyName;

        public HPTGABlendingRateValidator(
            string minPropertyName,
            string maxPropertyName,
            string variableConstant,
            string enablePropertyName
            ) :
            base(minPropertyName, maxPropertyName, variableConstant)
        {
            _enablePropertyName = enablePropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var enableProp = validationContext.ObjectType.GetProperty(_enablePropertyName);
            // The enable property must exist and be a bool.
            bool isEnabled = (bool)enableProp.GetValue(validationContext.ObjectInstance, null);
            if (!isEnabled)
            {
                return null;
            }

            // Result of the range check, null when it passes.
            return base.IsValid(value, validationContext);
        }
    }
}
