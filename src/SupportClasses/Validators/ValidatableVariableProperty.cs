using System;
using System.Collections.Generic;
using CalroVex.PrismUtility;
using CalroVex.CommonComponents.Variables;
using CalroVex.CommonComponents.General;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// Wrapper class around IValidatableProperty that uses the variables system, it is a bit more intense on processing
    /// </summary>
    [Serializable]
    public class ValidatableVariableProperty : ValidatableProperty, IValidatableVariableProperty
    {
        #region Private Member Variables

        private IVariablesHandler _variablesHandler;
        private object _variableHandlerLock = new object();
        private bool _truncate;
        private IVariableDisplay _variable;

        #endregion // Private Member Variables

        #region Constructor/Destructors

        /// <summary>
        /// Constructs a new ValidatableVariableProperty.  
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="startingValue"></param>
        /// <param name="variableGuid"></param>
        /// <param name="truncate"></param>
        /// <param name="precision"></param>
        public ValidatableVariableProperty(double min, double max, double startingValue, Guid variableGuid, bool truncate = false, int precision = -1)
            :base(min,max,startingValue, precision)
        {
            _truncate = truncate;
            VariableGuid = variableGuid;

            // grab the variables handler
            _variablesHandler = AppVariablesHelper.VariablesHandler;
			
			// Make sure we don't get bit when running just the XAML project.
			if (_variablesHandler != null)
			{
                _variablesHandler.VariablePreferences.PreferenceChanged += VariablePreferences_PreferenceChanged;
                // set the variable
                Variable = _variablesHandler.GetVariable(VariableGuid);
            }

            // Seeds the raw text so Value reads back something sensible while FormatValue is
            // false, before any user input.
            _lastInput = Value;
        }

        public ValidatableVariableProperty()
            : base()
        {
            _truncate = false;

            VariableGuid = Guid.Empty;

            // grab the variables handler
            _variablesHandler = AppVariablesHelper.VariablesHandler;

			// Make sure we don't get bit when running just the XAML project.
			if (_variablesHandler != null)
			{
                Variable = _variablesHandler.GetVariable(VariableGuid);
                _variablesHandler.VariablePreferences.PreferenceChanged += VariablePreferences_PreferenceChanged;
            }

            _lastInput = Value;
        }

        #endregion // Constructor/Destructors

        #region Event Handlers

        /// <summary>
        /// Handles when a variable preference changes - may revalidate the properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void VariablePreferences_PreferenceChanged(object sender, VariablePreferenceEventArgs e)
        {
            // Dispose takes the same lock, so a preference change racing with Dispose sees either
            // a live handler or null, never a half-torn-down object.
            lock (_variableHandlerLock)
            {
                if (_variablesHandler == null) return;

                // Unit or precision preferences changed, so the displayed value, the unit label
                // and the range text must all be re-read by bindings.
                RaisePropertyChanged("Value");
                RaisePropertyChanged("Units");
                RaisePropertyChanged("ValidRangeText");

                // Replaces any pending raw input with the freshly formatted value, so the
                // unformatted view also shows the new units.
                _lastInput = Value;

                //redo the validation
                ValidateProperties();
            }
         }

        #endregion // Event Handlers

        #region Public Properties

        /// <summary>
        /// Gets the Guid of the variable this is linked to
        /// </summary>
        public Guid VariableGuid { get; protected set; }

        /// <summary>
        /// Gets/Sets the Value of the property as a string
        /// </summary>
        [DynamicRangeVariableValidator("MinValue", "MaxValue", "VariableGuid", false, ErrorMessageResourceName = "RangeErrorUnits")]
        public override string Value
        {
            get
            {
                // While FormatValue is false the exact text the user typed is echoed back, so
                // editing is not disturbed by reformatting mid-keystroke.
                if (FormatValue == false)
                {
                    return _lastInput;
                }

                if (_variablesHandler != null)
                {
                    // Get the variable
                    IVariableDisplay variable = _variablesHandler.GetVariable(VariableGuid);

                    if (variable != null)
                    {                        
                        // Precision -1 means no fixed precision: the variable's own
                        // preference-driven formatting is used.
                        if (Precision == -1)
                        {
                            return variable.Format(_value, _variablesHandler.VariablePreferences, _variablesHandler.UserOverrides, false);
                        }
                        else
                        {
                            // A fixed precision is forced by building a temporary override that
                            // sets the user type and supplies Precision as the custom default.
                            VariableOverride varOverride = new VariableOverride();
                            varOverride.AddSetting(OverrideSetting.UserType, new VariablePreferences(), UserType.Advanced);
                            varOverride.AddSetting(OverrideSetting.CustomDefault, new VariablePreferences(), Precision);

                            // The wrapper is disposable, so it is scoped to this one format call.
                            using (VariableWithOverride varWithoverride = new VariableWithOverride(variable, null, null, varOverride))
                            {
                                return varWithoverride.Format(_value, _variablesHandler.VariablePreferences, _variablesHandler.UserOverrides, Truncate);
                            }
                        }
                    }
                    else
                    {
                        return base.Value;
                    }
                }
                else
                {
                    // With no variables handler a plain fixed-point format is used; negative
                    // precision is clamped to zero, e.g. precision -1 gives "f0" and 2.5 shows as
                    // "2" or "3" by rounding, and below -1 the value is first rounded to tens,
                    // hundreds and so on.
                    int precision = System.Math.Max(Precision, 0);

                    double value = _value;

                    if (Precision < -1)
                    {
                        value = TruncateToPrecision(_value, Precision);
                    }

                    // The format specifier is built invariantly, while the number itself is shown
                    // in the current culture.
                    string formatString = $"f{precision.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
                    return value.ToString(formatString, System.Globalization.CultureInfo.CurrentCulture);
                }
            }

            set
            {
                // The raw text is kept even if parsing fails, so the user's entry stays visible
                // next to the error.
                _lastInput = value;

                // convert errors into friendly errors
                if (VariablesHandler != null && VariableGuid != Guid.Empty)
                {
                    // When the variable has no precision settings nothing is parsed and the value
                    // is left unchanged.
                    int precision;
                    if (TryGetVariablePrecision(VariableGuid, out precision) == true)
                    {
                        double parsedValue = 0.0;
                        NumberParseErrorCode parseError;

                        if (_truncate == true)
                        {
                            if (double.TryParse(value, out double valueToTruncate))
                            {
                                // Truncates toward zero at the variable's precision, e.g. 1.239 at
                                // precision 2 gives 123.9 truncated to 123, then 1.23; negatives
                                // truncate toward zero too (-1.239 gives -1.23).
                                valueToTruncate = System.Math.Truncate(valueToTruncate * System.Math.Pow(10, precision)) / System.Math.Pow(10, precision);

                                // The truncated number is passed on as text in the current culture,
                                // as it was typed, so it is converted from display units into stored
                                // units like any other input.
                                parsedValue = ConvertFromDisplay(VariableGuid, valueToTruncate.ToString(System.Globalization.CultureInfo.CurrentCulture), out parseError);
                            }
                            else
                            {
                                parseError = NumberParseErrorCode.InvalidInput;
                            }
                        }
                        else
                        {
                            parsedValue = ConvertFromDisplay(VariableGuid, value, out parseError);
                        }

                        if (parseError == NumberParseErrorCode.NoError)
                        {
                            // Only a clean parse reaches the stored value; on error _value keeps
                            // its previous number.
                            SetProperty(ref _value, parsedValue);
                        }
                        else
                        {
                            // A parse failure replaces the attribute-driven errors with one
                            // friendly message, and the notification makes the view show it.
                            ErrorsContainer.SetErrors("Value", new List<string>() { ThermalResources.Properties.Resources.InvalidCharInput });
                            RaisePropertyChanged("Value");
                        }
                    }
                }
                else
                {
                    // truncate the value based on precision
                    NumberParseErrorCode parseError = NumberParseErrorCode.NoError;
                    // Without a variable the text is trimmed to Precision digits before plain
                    // parsing; no unit conversion happens here.
                    if (!double.TryParse(TruncateStringValue(value, Precision), out double parsedValue))
                    {
                        parseError = NumberParseErrorCode.InvalidInput;
                    }

                    if (parseError == NumberParseErrorCode.NoError)
                    {
                        SetProperty(ref _value, parsedValue);
                    }
                    else
                    {
                        ErrorsContainer.SetErrors("Value", new List<string>() { ThermalResources.Properties.Resources.InvalidCharInput });
                        RaisePropertyChanged("Value");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the range text
        /// </summary>
        public override string ValidRangeText
        {
            get
            {
                if (Variable != null)
                {
                    // Min and max are shown in the user's current units through the variable;
                    // without one they are shown as raw numbers.
                    return string.Format(Properties.CommonStrings.RangeError, Variable.Format(MinValue, _variablesHandler.VariablePreferences, _variablesHandler.UserOverrides, false),
                        Variable.Format(MaxValue, _variablesHandler.VariablePreferences, _variablesHandler.UserOverrides, false));
                }
                else
                {
                    return string.Format(Properties.CommonStrings.RangeError, MinValue.ToString(), MaxValue.ToString());
                }
            }
        }

        /// <summary>
        /// Gets the precision for the validatable property 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="precision"></param>
        /// <returns></returns>
        private bool TryGetVariablePrecision(Guid id, out int precision)
        {
            precision = 0;

            IVariableDisplay variable;
            if (TryGetVariableWithOverride(id, out variable) == false)
            {
                return false;
            }

            // does the variable contain settings?  if so, then use them
            if ((variable is IVariableSettings settings))
            {
                // Need to get precision based on user type.
                precision = settings.GetPrecision(AppVariablesHelper.VariablesHandler.VariablePreferences, null);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Attempts, does not throw, to get the variable with the given id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="variableWithOverride"></param>
        /// <returns></returns>
        private bool TryGetVariableWithOverride(Guid id, out IVariableDisplay variableWithOverride)
        {
            variableWithOverride = AppVariablesHelper.VariablesHandler.GetVariable(id);

            return variableWithOverride != null;
        }

        /// <summary>
        /// Gets/Sets if the perform truncation based on precision on the edit value
        /// </summary>
        public bool Truncate
        {
            get { return _truncate; }
            set
            {
                _truncate = value;
                RaisePropertyChanged("Truncate");
            }
        }

        /// <summary>
        /// Gets the current variables handler
        /// </summary>
        public IVariablesHandler VariablesHandler
        {
            get { return _variablesHandler; }
        }

        /// <summary>
        /// Gets the units, using the variables system
        /// </summary>
        public string Units
        {
            get
            {
                if (VariableGuid != Guid.Empty)
                {
                    if (VariablesHandler == null || VariablesHandler.VariablePreferences == null)
                    {
                        return "Null";
                    }
                    // Grab the variable
                    IVariableDisplay variable = VariablesHandler.GetVariable(VariableGuid);
                    if (variable == null)
                    {
                        // A non-empty id whose variable cannot be found is treated as a hard error
                        // rather than shown as blank units.
                        throw new ArgumentNullException("variable");
                    }
                    // Attempt to get the units
                    return variable.GetCurrentUnits(VariablesHandler.VariablePreferences, VariablesHandler.UserOverrides);
                }
                else
                {
                    // An empty id means a unitless value, so no unit text is shown.
                    return "";
                }
            }
        }

        /// <summary>
        /// Variable for this validatable
        /// </summary>
        public IVariableDisplay Variable
        {
            get { return _variable; }
            set
            {
                _variable = value;
                RaisePropertyChanged("Variable");
            }
        }
        #endregion // Public Properties

        #region Private/Protected Methods

        /// <summary>
        /// This function is used to convert a variable from a string in our display to a double in our units.
        /// This should be used when passing to the algorithm.
        /// </summary>
        /// <param name="id">The id of the variable</param>
        /// <param name="value">The input string to attempt to convert to a double.</param>
        /// <param name="error">This error code is returned when using a VariableParseValidator.</param>
        /// <returns>The value converted to a double if that string is valid, 0.0 if not.</returns>
        private double ConvertFromDisplay(Guid id, string value, out NumberParseErrorCode error)
        {
            // An empty id has no variable to convert through, so the text is parsed as a plain
            // number; on failure the result is 0.0.
            if (id == Guid.Empty)
            {
                double number;
                if (double.TryParse(value, out number))
                {
                    error = NumberParseErrorCode.NoError;
                    return number;
                }
                else
                {
                    error = NumberParseErrorCode.InvalidInput;
                    return number;
                }
            }

            return ConvertFromDisplay(AppVariablesHelper.VariablesHandler.GetVariable(id), value, out error);
        }

        /// <summary>
        /// This function is used to convert a variable from a string in our display to a double in our units.
        /// This should be used when passing to the algorithm.
        /// </summary>
        /// <param name="variable">the variable with override</param>
        /// <param name="value">The input string to attempt to convert to a double.</param>
        /// <param name="error">This error code is returned when using a VariableParseValidator.</param>
        /// <returns>The value converted to a double if that string is valid, 0.0 if not.</returns>
        private double ConvertFromDisplay(IVariableDisplay variable, string value, out NumberParseErrorCode error)
        {
            IVariableParse parseHelper = variable as IVariableParse;
            // Anything that cannot parse display text is rejected by throwing, instead of silently
            // returning 0.
            if (!(variable is IVariableParse))
            {        
                throw new ArgumentNullException("variable");
            }

            double newValue;

            parseHelper.TryParse(value, VariablesHandler.VariablePreferences, null, out newValue, out error);

            return newValue;
        }


        #endregion // Private/Protected Methods

        #region IDeepCopyableFrom<ValidatableProperty> Members

        /// <summary>
        /// Provides a copy of this object using the <see cref="IDeepCopyableFrom{T}"/> interface.
        /// </summary>
        /// <returns> A new <see cref="ValidatableVariableProperty"/> loaded with my values.</returns>
        public override object Clone()
        {
            ValidatableVariableProperty newInstance = new ValidatableVariableProperty(MinValue, MaxValue, DoubleValue, VariableGuid, Truncate, Precision);
            newInstance.CopyFrom(this);
            return newInstance;
        }

        /// <summary>
        /// Copies information from the passed object into this one.
        /// </summary>
        /// <param name="o">Object to copy from.</param>
        public override void CopyFrom(object o)
        {
            // The base copies the shared state first; the variable-specific fields come next and
            // are then revalidated against the new id.
            base.CopyFrom(o);
            CheckParameter.ForNull(o, null);

            ValidatableVariableProperty castObject = o as ValidatableVariableProperty;
            CheckParameter.ForAsFailure(castObject, null);

            VariableGuid = castObject.VariableGuid;
            Variable = castObject.Variable;
            Truncate = castObject.Truncate;

            // Update the error state of this object
            ReValidate();
        }

        /// <summary>
        /// Dispose of the validatable variable property
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Unsubscribing under the lock pairs with the handler, so no revalidation runs after
            // this point.
            lock (_variableHandlerLock)
            {
                if (_variablesHandler != null)
                {
                    _variablesHandler.VariablePreferences.PreferenceChanged -= VariablePreferences_PreferenceChanged;
                }
                // Clearing the handler makes a late preference callback return early.
                _variablesHandler = null;
            }
        }

        #endregion // IDeepCopyableFrom<ValidatableProperty> Members

    }
}
