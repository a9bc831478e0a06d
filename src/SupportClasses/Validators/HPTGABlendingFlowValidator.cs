/*
 * Validates a flow value only while an enable flag on the same object is true; when the flag is
 * false, the value passes untouched. When enabled, the base range check runs first and any failure
 * it reports is returned as is. After that, a total read from one property must not exceed a
 * maximum read from another, both parsed from their text.
 */
using System.ComponentModel.DataAnnotations;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    public class HPTGABlendingFlowValidator : DynamicRangeVariableValidator
    {

        private readonly string _totalPropertyName;
        private readonly string _maxTotalPropertyName;
        private readonly string _enablePropertyName;

        /// <summary>
        /// The purpose of this range validator is to make sure that the calling auxiliary property is 
        /// limited both by the variable range, and by the total maximum flow for the 
        /// channel
        /// </summary>
        public HPTGABlendingFlowValidator(
            string minPropertyName,
            string maxPropertyName,
            string variableConstant,
            string totalPropertyName,
            string maxTotalPropertyName,
            string enablePropertyName
            ) :
            base(minPropertyName, maxPropertyName, variableConstant)
        {
            _totalPropertyName = totalPropertyName;
            _enablePropertyName = enablePropertyName;
            _maxTotalPropertyName = maxTotalPropertyName;
        }

        /// <summary>
        /// Without a variable constant, so the range check uses plain numbers.
        /// </summary>
        public HPTGABlendingFlowValidator(
            string minPropertyName,
            string maxPropertyName,
            string totalPropertyName,
            string maxTotalPropertyName,
            string enablePropertyName
            ) :
            base(minPropertyName, maxPropertyName)
        {
            _totalPropertyName = totalPropertyName;
            _enablePropertyName = enablePropertyName;
            _maxTotalPropertyName = maxTotalPropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var enableProp = validationContext.ObjectType.GetProperty(_enablePropertyName);
            // The enable property must exist and be a bool for this cast.
            bool isEnabled = (bool)enableProp.GetValue(validationContext.ObjectInstance, null);
            if (!isEnabled)
            {
                return null;
            }

            var result = base.IsValid(value, validationContext);
            if (result != null)
            {
                return result;
            }


            var maxTotalProp = validationContext.ObjectType.GetProperty(_maxTotalPropertyName);
            var totalProp = validationContext.ObjectType.GetProperty(_totalPropertyName);

            double maxTotal = double.Parse(maxTotalProp.GetValue(validationContext.ObjectInstance, null).ToString());
            double total = double.Parse(totalProp.GetValue(validationContext.ObjectInstance, null).ToString());

            // Written as a negation so that a NaN total or maximum also fails; total 120 with max
            // 100 fails, total 100 passes.
            if (!(total <= maxTotal))
            {
                // The limit is shown as a bare number followed by mL/min.
                return new ValidationResult($"total flow is greater than {maxTotal}mL/min");
            }


            return null;
        }
    }
}
