/*
 * Checks a number against a minimum and maximum read by reflection from named properties of the
 * validated object. The error text comes from a CommonStrings resource formatted with the bounds
 * and a units label. An optional variable constant, given as a GUID or as a property or field
 * name, selects a variable through the app's variables handler, so text input is parsed and bounds
 * are shown in the user's units. An optional exclusion property names one value that passes even
 * outside the range. ValidatableProperty places this on its Value, and the HPTGA validators call
 * its IsValid after their own checks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Resources;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.Variables;
using CalroVex.VelroLio.Properties;
using CalroVex.ThermalCommon;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    public class DynamicRangeVariableValidator : ValidationAttribute
    {
        private readonly string _maxPropertyName;
        private readonly string _minPropertyName;
        private readonly string _variableConstant;
        private Guid _variableGuid = Guid.Empty;
        private string _exclusionPropertyName;
        /// <summary>
        /// Created on first use and kept for later calls on this attribute instance.
        /// </summary>
        private ResourceManager _resourceManager;
        private readonly bool _absoluteRange;

        public string Range;

        /// <summary>
        /// Plain-number check: no exclusion and no variable, so the value is compared with the
        /// bounds as numbers.
        /// </summary>
        public DynamicRangeVariableValidator(string minPropertyName, string maxPropertyName) : this(minPropertyName, maxPropertyName, null, null)
        {
        }

        public DynamicRangeVariableValidator(string minPropertyName, string maxPropertyName, string variableConstant, bool absoluteRange = false) : this(minPropertyName, maxPropertyName, null, variableConstant, absoluteRange)
        {

        }

        public DynamicRangeVariableValidator(string minPropertyName, string maxPropertyName, string exclusionPropertyName, string variableConstant, bool absoluteRange = false)
        {
            _minPropertyName = minPropertyName;
            _maxPropertyName = maxPropertyName;
            // A GUID string is used directly and the name is replaced by the Guid.Empty text;
            // other text is kept as a name resolved in IsValid, and null means no variable.
            _variableConstant = !Guid.TryParse(variableConstant, out _variableGuid) ? variableConstant : Guid.Empty.ToString();
            _exclusionPropertyName = exclusionPropertyName;
            _absoluteRange = absoluteRange;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var minProp = validationContext.ObjectType.GetProperty(_minPropertyName);
            var maxProp = validationContext.ObjectType.GetProperty(_maxPropertyName);
            PropertyInfo exclusionInfo = null;

            IVariablesHandler handler = AppVariablesHelper.VariablesHandler;

            if (minProp == null)
            {
                return new ValidationResult($"Unknown property {_minPropertyName}");
            }

            if (maxProp == null)
            {
                return new ValidationResult($"Unknown property {_maxPropertyName}");
            }

            if (handler == null && _variableGuid != Guid.Empty)
            {
                return new ValidationResult("No Variable Handler found");
            }

            if (_variableConstant == null && _variableGuid != Guid.Empty)
            {
                return new ValidationResult($"Unknown property {nameof(_variableConstant)}");
            }

            // With no resource name set, picks the absolute or plain units message and stores it
            // on the attribute, so later calls on this instance reuse it.
            if (ErrorMessageResourceName == null)
            {
                ErrorMessageResourceName = _absoluteRange ? nameof(CommonStrings.AbsoluteRangeErrorUnits) : nameof(CommonStrings.RangeErrorUnits);
            }

            double minValue = double.Parse(minProp.GetValue(validationContext.ObjectInstance, null).ToString());
            double maxValue = double.Parse(maxProp.GetValue(validationContext.ObjectInstance, null).ToString());

            // Two infinite bounds mean no limit, so the value always passes; with one, the other
            // bound is still checked.
            if (double.IsNegativeInfinity(minValue) && double.IsPositiveInfinity(maxValue))
            {
                return null;
            }

            Guid variableGuid = _variableGuid;
            double valueAsDouble = 0;
            // The name resolves in order to a Guid property on the validated object, then a field
            // of VariableConstants, then one of ThermalVariableConstants; with no match, the GUID
            // given to the constructor, if any, is kept.
            if (_variableConstant != null)
            {
                PropertyInfo prop = validationContext.ObjectType.GetProperty(_variableConstant);
                if (prop != null)
                {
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

            string minText = "";
            string maxText = "";
            string unitsText = "";

            //No units to use, use generic min max 
            if (variableGuid == Guid.Empty)
            {
                //verify data is a number
                if (value is string)
                {
                    // Text that is not a number passes this check instead of failing.
                    if (!double.TryParse((string)value, out valueAsDouble))
                    {
                        return null;
                    }
                }
                else
                {
                    // A null value reaches TryParse as null, which returns false, so it passes
                    // too.
                    if (!double.TryParse(value?.ToString(), out valueAsDouble))
                    {
                        return null;
                    }
                }

                // No units are known on this path, so unitsText stays empty in the message.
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
                // A variable without IVariableParse leaves valueAsDouble at 0 and all three texts
                // empty.
                if (variable is IVariableParse convertable && handler != null)
                {
                    // Text is parsed in the user's units; a number is taken as it is. If parsing
                    // fails, valueAsDouble keeps whatever TryParse leaves there and the range check
                    // below decides the result.
                    if (value is string text)
                        convertable.TryParse(text, handler.VariablePreferences, null, out valueAsDouble, out var error);
                    else
                        double.TryParse(value?.ToString(), out valueAsDouble);
                    minText = variable.Format(minValue, handler.VariablePreferences, handler.UserOverrides);
                    maxText = variable.Format(maxValue, handler.VariablePreferences, handler.UserOverrides);
                    // Units label used as the third format argument of the message.
                    unitsText = variable.GetCurrentUnits(handler.VariablePreferences);
                }
            }

            ///The 'ErrorMessageResourceName' value may be one of two types, a fully qualified resource URI or
            ///a non-fully qualified resource identifier (INT-5794). If its a resource identifier, we'll request 
            ///identification from the assemblies resource manager.
            string message = "";
            string resourceKey = "";
            if ((ErrorMessageResourceName.IndexOf(".")) == -1)
            {
                resourceKey = ErrorMessageResourceName;
            }
            else
            {
                int indexOfDot = ErrorMessageResourceName.LastIndexOf('.');
                // Keeps only the text after the last dot, e.g. "CommonStrings.RangeErrorUnits"
                // becomes "RangeErrorUnits".
                resourceKey = ErrorMessageResourceName.Substring(indexOfDot + 1);
            }

            if (_resourceManager == null)
            {
                try
                {
                    Assembly assembly = GetType().Assembly;
                    // Resources are read from this class's own assembly; if creating the manager
                    // throws, the message falls back to "Unknown error" and no lookup is done.
                    _resourceManager = new ResourceManager(@"CalroVex.VelroLio.Properties.CommonStrings", assembly);
                }
                catch (Exception)
                {
                    message = "Unknown error";
                }
            }

            if (message != "Unknown error")
            {
                message = _resourceManager.GetString(resourceKey);
                // Formatted with min, max and units as arguments 0, 1 and 2.
                message = string.Format(message, minText, maxText, unitsText);
            }

            if (_absoluteRange)
            {
                // With min 1 and max 5, 3 and -3 pass while 0.5 and -6 fail; NaN fails here and
                // cannot match an exclusion below.
                if (!(double.IsNaN(valueAsDouble) || Math.Abs(valueAsDouble) < minValue || Math.Abs(valueAsDouble) > maxValue))
                {
                    return null;
                }
            }
            else
            {
                // Signed check: with min 1 and max 5, -3 fails.
                if (!(double.IsNaN(valueAsDouble) || valueAsDouble < minValue || valueAsDouble > maxValue))
                {
                    return null;
                }
            }

            // Only reached after the range check fails: a value equal to the exclusion property
            // passes anyway, e.g. min 1, max 10 and exclusion 0 let 0 through. The property must
            // hold a boxed double for this cast.
            if (_exclusionPropertyName != null)
            {
                exclusionInfo = validationContext.ObjectType.GetProperty(_exclusionPropertyName);
                if (exclusionInfo != null)
                {
                    object exclusionProp = exclusionInfo.GetValue(validationContext.ObjectInstance, null);
                    if (valueAsDouble == (double)exclusionProp)
                    {
                        return null;
                    }
                }
            }


            if (message == null) message = "Unknown error";
            return new ValidationResult(message);
        }
    }
}
