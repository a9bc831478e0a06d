/*
 * Placed on a bool enable property: turning it on is valid only when a named bool compatibility
 * property on the same object is true, otherwise the IncompatibleGases resource text is returned.
 */
using System.ComponentModel.DataAnnotations;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    public class HPTGAGasEnableValidator : ValidationAttribute
    {
        private readonly string _compatiblePropertyName;

        public HPTGAGasEnableValidator(string compatiblePropertyName)
        {
            _compatiblePropertyName = compatiblePropertyName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The decorated property must be a bool; a disabled value passes without looking at
            // compatibility.
            bool enabled = (bool)value;
            if (!enabled)
            {
                return null;
            }

            var isCompatibleProp = validationContext.ObjectType.GetProperty(_compatiblePropertyName);
            bool isCompatible = (bool)isCompatibleProp.GetValue(validationContext.ObjectInstance, null);
            if (isCompatible)
            {
                return null;
            }

            return new ValidationResult(Resources.IncompatibleGases);
        }
    }
}
