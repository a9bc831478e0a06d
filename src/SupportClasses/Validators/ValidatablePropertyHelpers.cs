/*
 * Checks an object's public properties by reflection. Each property whose declared type is exactly
 * IValidatableProperty, or IHPTGAGasEnableValidatableProperty for the gas-enable pair, is
 * revalidated and collected when it has errors. The methods return true when none failed, and the
 * overloads with an out list also give the failing properties. AllValidatablePropertiesValid reads
 * HasErrors without revalidating, so it reports the last validation state.
 */
using System.Collections.Generic;
using System.Reflection;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    public static class ValidatablePropertyHelpers
    {
        /// <summary>
        /// Convenience overload that discards the failure list.
        /// </summary>
        public static bool ValidateAllValidatableProperties(object classWithValidatableProperties)
        {
            return ValidateAllValidatableProperties(classWithValidatableProperties,
                out List<ValidatableProperty> failedProperties);
        }

        public static bool ValidateAllValidatableProperties(object classWithValidatableProperties,
            out List<ValidatableProperty> failedProperties)
        {
            // GetProperties returns public properties, static ones included.
            PropertyInfo[] properties = classWithValidatableProperties.GetType().GetProperties();
            failedProperties = new List<ValidatableProperty>();

            foreach (var prop in properties)
            {
                if (prop == null) continue;
                // Exact type match: a property declared as a concrete class or any other type is
                // skipped.
                if (prop.PropertyType != typeof(IValidatableProperty)) continue;
                // The value must be a ValidatableProperty instance for this cast.
                var validationProp = (ValidatableProperty)classWithValidatableProperties.GetType()
                    .GetProperty(prop.Name).GetValue(classWithValidatableProperties, null);
                // Revalidating first makes HasErrors reflect the current value and bounds.
                validationProp.ReValidate();
                if (validationProp.HasErrors)
                {
                    failedProperties.Add(validationProp);
                }
            }

            // An object with no matching properties counts as valid.
            return failedProperties.Count == 0;
        }

        public static bool ValidateAllHPTGAGasEnableValidatableProperties(object classWithValidatableProperties)
        {
            return ValidateAllHPTGAGasEnableValidatableProperties(classWithValidatableProperties,
                out List<IHPTGAGasEnableValidatableProperty> failedProperties);
        }

        public static bool ValidateAllHPTGAGasEnableValidatableProperties(object classWithValidatableProperties,
            out List<IHPTGAGasEnableValidatableProperty> failedProperties)
        {
            PropertyInfo[] properties = classWithValidatableProperties.GetType().GetProperties();
            failedProperties = new List<IHPTGAGasEnableValidatableProperty>();

            foreach (var prop in properties)
            {
                if (prop == null) continue;
                // Same scan for the gas-enable property type.
                if (prop.PropertyType != typeof(IHPTGAGasEnableValidatableProperty)) continue;
                var validationProp = (IHPTGAGasEnableValidatableProperty)classWithValidatableProperties.GetType()
                    .GetProperty(prop.Name).GetValue(classWithValidatableProperties, null);
                validationProp.ReValidate();
                if (validationProp.HasErrors)
                {
                    failedProperties.Add(validationProp);
                }
            }

            return failedProperties.Count == 0;
        }

        public static bool AllValidatablePropertiesValid(object classWithValidatableProperties)
        {
            return AllValidatablePropertiesValid(classWithValidatableProperties,
                out List<ValidatableProperty> failedProperties);
        }

        public static bool AllValidatablePropertiesValid(object classWithValidatableProperties,
            out List<ValidatableProperty> failedProperties)
        {
            PropertyInfo[] properties = classWithValidatableProperties.GetType().GetProperties();
            failedProperties = new List<ValidatableProperty>();

            foreach (var prop in properties)
            {
                if (prop.PropertyType != typeof(IValidatableProperty)) continue;
                var validationProp = (ValidatableProperty)classWithValidatableProperties.GetType()
                    .GetProperty(prop.Name).GetValue(classWithValidatableProperties, null);
                // No ReValidate here, so errors reflect whatever was last validated.
                if (validationProp.HasErrors)
                {
                    failedProperties.Add(validationProp);
                }
            }

            return failedProperties.Count == 0;
        }
    }
}
