/*
 * Checks a number against a minimum and maximum read by reflection from other properties of the
 * validated object, and also accepts any value exactly equal to an entry of a List<double> read
 * from a third property. An optional variable constant selects a variable through the app's
 * variables handler. When that variable is found, text input is parsed in the user's units, and
 * the bounds and allowed values are formatted in those units for the message. IsValid returns null
 * when the value passes, and a ValidationResult otherwise, including when a named property does
 * not exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.CommonComponents.Variables;
using CalroVex.VelroLio.Properties;
using CalroVex.ThermalCommon;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// Placed on the property under test; bounds and allowed values are read from the same object
    /// on every call, so edits to them take effect at the next validation.
    /// </summary>
    public class DynamicRangeInclusionValidator : ValidationAttribute
    {
        private readonly string _maxPropertyName;
        private readonly string _minPropertyName;
        /// <summary>
        /// Holds a property or field name to look up for the variable GUID, null when none was
        /// given, or the text of Guid.Empty when a GUID string was given.
        /// </summary>
        private readonly string _variableConstant;
        private Guid _variableGuid = Guid.Empty;
        private string _inclusionsPropName;
        /// <summary>
        /// When true, the magnitude of the value is compared with the bounds, so with min 1 and max
        /// 5 both 3 and -3 pass.
        /// </summary>
        private readonly bool _absoluteRange;

        public string Range;

        /// <summary>
        /// With no variable constant, _variableConstant stays null and _variableGuid empty, so
        /// values are always checked as plain numbers.
        /// </summary>
        public DynamicRangeInclusionValidator(string minPropertyName, string maxPropertyName, string inclusionsPropertyName) : this(minPropertyName, maxPropertyName, inclusionsPropertyName, null)
        {
        }

        public DynamicRangeInclusionValidator(string minPropertyName, string maxPropertyName, string inclusionsPropertyName, string variableConstant, bool absoluteRange = false)
        {
            _minPropertyName = minPropertyName;
            _maxPropertyName = maxPropertyName;
            // A parsable GUID is kept in _variableGuid and the name becomes the Guid.Empty text;
            // any other text, or null, leaves _variableGuid empty (TryParse writes Guid.Empty on
            // failure) and keeps the text as a name to resolve in IsValid.
            _variableConstant = !Guid.TryParse(variableConstant, out _variableGuid) ? variableConstant : Guid.Empty.ToString();
            _inclusionsPropName = inclusionsPropertyName;
            _absoluteRange = absoluteRange;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // GetProperty(string) finds public properties only, looked up on the runtime type of
            // the validated instance.
            var minProp = validationContext.ObjectType.GetProperty(_minPropertyName);
            var maxProp = validationContext.ObjectType.GetProperty(_maxPropertyName);
            var inclusionProp = validationContext.ObjectType.GetProperty(_inclusionsPropName);
            IVariablesHandler handler = AppVariablesHelper.VariablesHandler;

            if (minProp == null)
            {
                return new ValidationResult($"Unknown property {_minPropertyName}");
            }

            if (maxProp == null)
            {
                return new ValidationResult($"Unknown property {_maxPropertyName}");
            }

            if (inclusionProp == null)
            {
                return new ValidationResult($"Unknown property {_inclusionsPropName}");
            }

            // The handler is demanded here only when a GUID was passed directly; a GUID found by
            // name is checked for a handler further down.
            if (handler == null && _variableGuid != Guid.Empty)
            {
                return new ValidationResult("No Variable Handler found");
            }

            if (_variableConstant == null && _variableGuid != Guid.Empty)
            {
                return new ValidationResult($"Unknown property {nameof(_variableConstant)}");
            }

            // Bounds are read as text and parsed, so any property whose ToString gives a number
            // works; text that does not parse makes double.Parse throw.
            double minValue = double.Parse(minProp.GetValue(validationContext.ObjectInstance, null).ToString());
            double maxValue = double.Parse(maxProp.GetValue(validationContext.ObjectInstance, null).ToString());
            // The inclusions property must hold a List<double>; entries are matched by exact
            // equality.
            List<double> inclusionList = (List<double>)inclusionProp.GetValue(validationContext.ObjectInstance, null);

            // Infinite bounds on both sides mean "no limit", so every value passes without
            // formatting any message; with one, the other bound is still checked.
            if (double.IsNegativeInfinity(minValue) && double.IsPositiveInfinity(maxValue))
            {
                return null;
            }

            // Working copy, so a GUID resolved by name below does not overwrite the field.
            Guid variableGuid = _variableGuid;
            double valueAsDouble = 0;
            string minText = "";
            string maxText = "";
            List<string> inclusionStringList = new List<string>();

            // The variable GUID is the one given to the constructor, else found in this order: a
            // Guid property on the validated object, then a field on VariableConstants, then a
            // field on ThermalVariableConstants. If none matches it stays empty and plain numbers
            // are used.
            if (_variableConstant != null)
            {
                PropertyInfo prop = validationContext.ObjectType.GetProperty(_variableConstant);
                if (prop != null)
                {
                    // The named property must be of type Guid for this unboxing cast.
                    variableGuid = (Guid)prop.GetValue(validationContext.ObjectInstance, null);
                }
                else
                {
                    //check commonsignal constants
                    FieldInfo field = typeof(VariableConstants).GetField(_variableConstant);
                    if (field == null)
                    {
                        //check thermal constants
                        field = typeof(ThermalVariableConstants).GetField(_variableConstant);
                    }
                    if (field != null)
                    {
                        variableGuid = (Guid)field.GetValue(null);
                    }
                }

            }

            //No units to use, use generic min max 
            if (variableGuid == Guid.Empty)
            {
                //verify data is a number
                if (value is string)
                {
                    // Text that is not a number passes this check instead of failing it.
                    if (!double.TryParse((string)value, out valueAsDouble))
                    {
                        return null;
                    }
                }
                else
                {
                    // A null value gives TryParse null, which returns false, so null also passes.
                    if (!double.TryParse(value?.ToString(), out valueAsDouble))
                    {
                        return null;
                    }
                }

                minText = minValue.ToString();
                maxText = maxValue.ToString();
            }
            else
            {
                if (handler == null)
                {
                    return new ValidationResult($"Cannot get {nameof(AppVariablesHelper.VariablesHandler)}");
                }

                IVariableDisplay variable = AppVariablesHelper.VariablesHandler.GetVariable(variableGuid);
                // If the variable does not implement IVariableParse, valueAsDouble stays 0 and the
                // texts stay empty, so 0 is what gets checked against the range.
                if (variable is IVariableParse convertable && handler != null)
                {
                    // Text input is parsed in the user's preferred units, a number is taken as it
                    // is, and the bounds and allowed values are formatted the same way so the
                    // message matches what the user typed.
                    if (value is string text)
                        convertable.TryParse(text, handler.VariablePreferences, null, out valueAsDouble,
                            out var error);
                    else
                        double.TryParse(value?.ToString(), out valueAsDouble);
                    minText = variable.Format(minValue, handler.VariablePreferences, handler.UserOverrides);
                    maxText = variable.Format(maxValue, handler.VariablePreferences, handler.UserOverrides);

                    foreach (var item in inclusionList)
                    {
                        inclusionStringList.Add(variable.Format(item, handler.VariablePreferences, handler.UserOverrides));
                    }

                    variable.GetCurrentUnits(handler.VariablePreferences);
                }
            }

            string inclusionString = "";
            if (inclusionList.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                // IndexOf finds the first match, so a repeated value reuses the text of its first
                // occurrence, which is the same number formatted the same way.
                foreach (var item in inclusionList)
                {
                    //If there's a string, use that. Otherwise turn the double into a string and use that.
                    if (inclusionStringList.Count > inclusionList.IndexOf(item))
                        builder.Append(inclusionStringList[inclusionList.IndexOf(item)] + ", ");
                    else
                        builder.Append(item.ToString() + ", ");
                }
                // Drops the trailing separator; the Count check above guarantees at least one
                // entry, e.g. [0, 100] gives "0, 100".
                builder.Remove(builder.Length - 2, 2);

                inclusionString = String.Format(CommonStrings.RangeErrorInclusion, minText, maxText, builder.ToString());
            }
            else
            {
                inclusionString = string.Format(CommonStrings.RangeError, minText, maxText);
            }

            if (_absoluteRange)
            {
                // Passes when the magnitude lies in range or the signed value equals an inclusion;
                // with min 10, max 20 and inclusions [0], -15 and 0 pass, while -5 fails since 5
                // is below 10.
                if (!(double.IsNaN(valueAsDouble) || Math.Abs(valueAsDouble) < minValue || Math.Abs(valueAsDouble) > maxValue) || inclusionList.Contains(valueAsDouble))
                {
                    return null;
                }
            }
            else
            {
                // Same test on the signed value: with min 10, max 20 and inclusions [0], 15 and 0
                // pass while -15 and 25 fail.
                if (!(double.IsNaN(valueAsDouble) || valueAsDouble < minValue || valueAsDouble > maxValue) || inclusionList.Contains(valueAsDouble))
                {
                    return null;
                }
            }


            if (inclusionString == null) inclusionString = "Unknown error";
            return new ValidationResult(inclusionString);
        }
    }
}
