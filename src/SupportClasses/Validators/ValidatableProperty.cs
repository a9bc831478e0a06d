/*
 * Holds a number with bounds and a precision, and shows it as text through Value, which carries a
 * range attribute reading MinValue and MaxValue. Setting Value records the raw text in _lastInput
 * and stores the parsed number, or records an invalid-input error and keeps the old number.
 * FormatValue switches Value between the formatted number and the last text typed. Changing a
 * bound revalidates, and Clone and CopyFrom carry bounds, precision, number and text across.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.PrismUtility;
using CalroVex.VelroLio.Properties;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// ValidatableProperty is a default implementation of <see cref="IValidatableProperty"/>.
    /// </summary>
    public class ValidatableProperty : ValidatableNotificationObject, IValidatableProperty
    {
        protected double _value;
        protected double _maxValue;
        protected double _minValue;
        protected int _precision;
        /// <summary>
        /// Last text written to Value, returned by Value while FormatValue is false.
        /// </summary>
        protected string _lastInput = "";
        private bool _formatValue = true;
        public ValidatableProperty(double min, double max, double startingValue, int precision = -1)
        {
            Precision = precision;
            _minValue = min;
            _maxValue = max;
            _value = startingValue;
            // Uses the getter, so with formatting on this holds the starting value formatted with
            // the precision set above.
            _lastInput = Value;
        }

        public ValidatableProperty()
        {
            Precision = -1;
            _minValue = 0;
            _maxValue = 0;
            _value = 0;
            _lastInput = Value;
        }

        /// <summary>
        /// No variable constant, so the bounds are compared and shown as plain numbers and the
        /// units slot of the message is empty.
        /// </summary>
        [DynamicRangeVariableValidator(nameof(MinValue), nameof(MaxValue), ErrorMessageResourceName = "RangeErrorUnits")]
        public virtual string Value
        {
            //overloaded for specifying float formatting preferences
            get
            {
                if(!FormatValue)
                {
                    return _lastInput;
                }

                // -1 means no rounding: the number's default text.
                if(_precision == -1)
                {
                    return _value.ToString();
                }

                // Precision 2 gives "f2", so 3.14159 shows as 3.14 with the current culture's
                // separator.
                int formatDecimals = Math.Max(_precision, 0);    //only negative value is already handled, null case default to 0th decimal

                double valueToFormat = _value;
                //negative value case, truncate and reset formatedecimals to 0 for formatting
                if(_precision < 0)
                {
                    // Precision -2: 1234 × 0.01 + 0.49999 floors to 12, and 12 / 0.01 gives 1200,
                    // shown with "f0".
                    valueToFormat =  TruncateToPrecision(_value, _precision);
                }

                string formatString = "f" + formatDecimals.ToString(CultureInfo.InvariantCulture);
                return valueToFormat.ToString(formatString, CultureInfo.CurrentCulture);
            }

            set
            {
                _lastInput = value;
                // For a precision other than -1 the text is cut before parsing, e.g. "3.14159"
                // with precision 2 parses as 3.14, while _lastInput keeps the full text.
                if(double.TryParse(Precision == -1 ? value : TruncateStringValue(value, Precision), out double result))
                {
                    SetProperty(ref _value, result);
                }
                else
                {
                    // On unparsable text _value is left unchanged and only the error is set.
                    ErrorsContainer.SetErrors(nameof(Value), new System.Collections.Generic.List<string> { Resources.InvalidCharInput });
                    RaisePropertyChanged(nameof(Value));
                    return;
                }
            }
        }

        protected static double TruncateToPrecision(double value, int precision)
        {
            double digits = Math.Pow(10, precision);
            return Math.Floor((value * digits) + .49999) / digits;
        }

        /// <summary>
        /// Cuts digits after the current culture's decimal separator, e.g. "12.3456" with 2 gives
        /// "12.34"; text with no separator, or with one in first position, is returned after only
        /// the dot clean-up.
        /// </summary>
        protected string TruncateStringValue(string value, int numberOfDecimal)
        {
            string newVal = value;

            //As a precaution - to avoid unhandled exception, For example : 999..5467
            bool decimalencountered = false;
            int removed = 0;
            // Only the second and later '.' are removed, which keeps "999..5467" from failing.
            // Each removal shifts the rest of newVal left, so the count removed is subtracted.
            for(int x = 0; x < value.Count(); x++)
            {
                if(value[x] == '.')
                {
                    if(decimalencountered)
                    {
                        newVal = newVal.Remove(x - removed++, 1);
                    }
                    decimalencountered = true;
                }
            }

            //Trucate inputs to correct decimal
            int myDecimalSeparator = newVal.IndexOf(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            if(myDecimalSeparator > 0 && newVal.Length - (myDecimalSeparator + 1) > numberOfDecimal)
            {
                newVal = newVal.Remove((myDecimalSeparator + 1) + numberOfDecimal);
            }

            return newVal;
        }

        /// <summary>
        /// Writes the field directly, so _lastInput is not touched and, with FormatValue off, Value
        /// keeps showing the old text; equal values return before any notification.
        /// </summary>
        public virtual double DoubleValue
        {
            get
            {
                return _value;
            }
            set
            {
                //Unnecessarily repetitve property updates were causing duplicate recalculations of values; 
                if(_value.Equals(value))
                {
                    return;
                }

                _value = value;
                RaisePropertyChanged(nameof(DoubleValue));
                RaisePropertyChanged(nameof(Value));
            }
        }

        public double MaxValue
        {
            get => _maxValue;
            set
            {
                if(MaxValue.Equals(value))
                {
                    return;
                }

                _maxValue = value;
                RaisePropertyChanged(nameof(MaxValue));
                // Revalidates because the range attribute on Value reads this bound.
                ReValidate();
            }
        }

        public double MinValue
        {
            get => _minValue;
            set
            {
                if(MinValue.Equals(value))
                {
                    return;
                }

                _minValue = value;
                RaisePropertyChanged(nameof(MinValue));
                // Same reason as MaxValue: the range attribute reads this bound.
                ReValidate();
            }
        }

        public bool FormatValue
        {
            get => _formatValue;
            set
            {
                if(_formatValue == value)
                {
                    return;
                }

                // Turning formatting off first captures the formatted text, so Value shows the
                // same string after the switch; turning it on refreshes _lastInput from the
                // formatted number afterwards.
                if(value == false)
                {
                    _lastInput = Value;
                }
                _formatValue = value;
                RaisePropertyChanged(nameof(FormatValue));
                RaisePropertyChanged(nameof(Value));
                if(_formatValue == true)
                {
                    _lastInput = Value;
                }
            }
        }

        public void ReValidate()
        {
            ValidateProperties();
        }

        public int Precision
        {
            get { return _precision; }
            set
            {
                _precision = value;
                RaisePropertyChanged(nameof(Precision));
            }
        }

        /// <summary>
        /// Plain-number range text from the RangeError resource, without units.
        /// </summary>
        public virtual string ValidRangeText => string.Format(CommonStrings.RangeError, MinValue.ToString(), MaxValue.ToString());

        #region IDeepCopyableFrom implementation
        public virtual object Clone()
        {
            // CopyFrom follows so the clone also gets the source's _lastInput text.
            ValidatableProperty clone = new ValidatableProperty(MinValue, MaxValue, DoubleValue, Precision);
            clone.CopyFrom(this);
            return clone;
        }

        public virtual void CopyFrom(object o)
        {
            CheckParameter.ForNull(o, null);
            ValidatableProperty other = o as ValidatableProperty;

            CheckParameter.ForAsFailure(other, null);

            // Bounds go through their setters, which revalidate when a bound changes.
            Precision = other.Precision;
            MinValue = other.MinValue;
            MaxValue = other.MaxValue;
            // The value is copied into the field, its text taken from the source, and bindings are
            // told; ReValidate then refreshes the errors for the copied bounds.
            _value = other.DoubleValue;
            _lastInput = other.Value;
            RaisePropertyChanged(nameof(DoubleValue));
            RaisePropertyChanged(nameof(Value));
            ReValidate();
        }
        #endregion

        public virtual void Dispose()
        {
        }
    }
}
