/*
 * Extends ValidatableProperty with a list of values accepted even outside the range; Value carries
 * DynamicRangeInclusionValidator, which reads MinValue, MaxValue and Inclusions. Each method that
 * changes the list revalidates and then raises a change for Inclusions. Inclusions returns a new
 * copy on each read, so callers can change the list only through these methods. Clone and CopyFrom
 * pass such copies, so a copy does not share a list with its source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.VelroLio.Properties;
using CalroVex.ThermalCommon;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    public class ValidatablePropertyInclusions : ValidatableProperty, IValidatablePropertyInclusions
    {
        private List<double> _inclusions = new List<double>();

        public ValidatablePropertyInclusions(double min, double max, List<double> inclusions, double startingValue, int precision = -1) :
            base(min, max, startingValue, precision)
        {
            // Stores the caller's list itself, so later changes to that list are seen here without
            // revalidation.
            _inclusions = inclusions;
        }

        public List<double> Inclusions => new List<double>(_inclusions);
      
        /// <summary>
        /// Duplicates are allowed.
        /// </summary>
        public void AddInclusion(double value)
        {
            _inclusions.Add(value);
            ReValidate();
            RaisePropertyChanged(nameof(Inclusions));
        }

        /// <summary>
        /// Removes the first equal entry; an absent value changes nothing but still revalidates.
        /// </summary>
        public void RemoveInclusion(double value)
        {
            _inclusions.Remove(value);
            ReValidate();
            RaisePropertyChanged(nameof(Inclusions));
        }

        public void ClearInclusions()
        {
            _inclusions.Clear();
            ReValidate();
            RaisePropertyChanged(nameof(Inclusions));
        }

        public void SetInclusions(List<double> values)
        {
            // Keeps the given list itself rather than a copy.
            _inclusions = values;
            ReValidate();
            RaisePropertyChanged(nameof(Inclusions));
        }

        public override string ValidRangeText
        {
            get
            {
                // No inclusions: same text as the plain range.
                if (Inclusions.Count == 0) return base.ValidRangeText;

                StringBuilder builder = new StringBuilder();
                foreach (var item in Inclusions)
                {
                    builder.Append(item.ToString() + ", ");
                }
                // With min 10, max 20 and inclusions [0, 5], the third argument is "0, 5".
                builder.Remove(builder.Length - 2, 2);

                return string.Format(CommonStrings.RangeErrorInclusion, MinValue.ToString(), MaxValue.ToString(), builder.ToString());
            }
        }

        /// <summary>
        /// Same getter and setter as the base; it differs only in carrying the inclusion attribute
        /// instead of the plain range one.
        /// </summary>
        [DynamicRangeInclusionValidator(nameof(MinValue), nameof(MaxValue), nameof(Inclusions))]
        public override string Value
        {
            //overloaded for specifying float formatting preferences
            get
            {
                if (!FormatValue)
                {
                    return _lastInput;
                }

                if (_precision == -1)
                {
                    return _value.ToString();
                }

                int formatDecimals = Math.Max(_precision, 0);    //only negative value is already handled, null case default to 0th decimal

                double valueToFormat = _value;
                //negative value case, truncate and reset formatedecimals to 0 for formatting
                if (_precision < 0)
                {
                    valueToFormat = ValidatableProperty.TruncateToPrecision(_value, _precision);
                }

                string formatString = "f" + formatDecimals.ToString(CultureInfo.InvariantCulture);
                return valueToFormat.ToString(formatString, CultureInfo.CurrentCulture);
            }

            set
            {
                _lastInput = value;
                if (double.TryParse(Precision == -1 ? value : TruncateStringValue(value, Precision), out double result))
                {
                    SetProperty(ref _value, result);
                }
                else
                {
                    ErrorsContainer.SetErrors(nameof(Value), new List<String> { Resources.InvalidCharInput });
                    RaisePropertyChanged(nameof(Value));
                    return;
                }
            }
        }

        public override object Clone()
        {
            // The constructor gets a copy through Inclusions; CopyFrom then replaces it with
            // another copy.
            ValidatablePropertyInclusions clone = new ValidatablePropertyInclusions(MinValue, MaxValue, Inclusions, DoubleValue, Precision);
            clone.CopyFrom(this);
            return clone;
        }

        public override void CopyFrom(object o)
        {
            CheckParameter.ForNull(o, null);
            ValidatablePropertyInclusions other = o as ValidatablePropertyInclusions;

            CheckParameter.ForAsFailure(other, null);

            // Setting the bounds may revalidate against the old inclusions before SetInclusions
            // swaps them.
            Precision = other.Precision;
            MinValue = other.MinValue;
            MaxValue = other.MaxValue;
            // Sets the field directly, takes the source's text and tells bindings; SetInclusions
            // then revalidates.
            _value = other.DoubleValue;
            _lastInput = other.Value;
            RaisePropertyChanged(nameof(DoubleValue));
            RaisePropertyChanged(nameof(Value));
            SetInclusions(other.Inclusions);
        }
    }
}
