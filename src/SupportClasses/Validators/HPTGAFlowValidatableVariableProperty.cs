using System;
using System.Collections.Generic;
using System.Reflection;
using CalroVex.PrismUtility;
using CalroVex.CommonComponents.Variables;
using CalroVex.CommonComponents.General;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// Wrapper passthrough class around IValidatableProperty that uses the variables system to validate based on other properties, it is a bit more intense on processing
    /// </summary>
    [Serializable]
    public class HPTGAFlowValidatableVariableProperty : ValidatableVariableProperty, IHPTGAFlowValidatableVariableProperty
    {
        #region Private Member Variables

        /// <summary>
        /// Flag whether to consider self in calculations or not
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// These are the other flows in the same blend; their enabled values count toward
        /// TotalValue. The flows are shared by reference; the list is this property's own.
        /// </summary>
        private List<IHPTGAFlowValidatableVariableProperty> _referenceProperties;

        #endregion // Private Member Variables

        #region Public Properties

        /// <summary>
        /// Gets/Sets whether this property is enabled or not
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                // Enabling or disabling changes the total for every flow, so every linked property
                // is revalidated, not just this one.
                ValidateAll();
                RaisePropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Gets the sum of the percent values of this property and it reference properties
        /// </summary>
        public double TotalValue
        {
            get
            {
                // Disabled flows add zero, e.g. enabled 60 and 50 with a disabled 80 gives a total
                // of 110, which passes a 150 limit.
                double sum = _enabled ? DoubleValue : 0.0;

                if (_referenceProperties != null)
                {
                    foreach (var property in _referenceProperties)
                    {
                        sum += property.Enabled ? property.DoubleValue : 0.0;
                    }
                }

                return sum;
            }
        }

        /// <summary>
        /// The MaxTotalValue that should be desired when validating - in general, this is 150%
        /// </summary>
        public double MaxTotalValue { get; private set; }

        #endregion // Public Properties

        #region Constructor/Destructor

        /// <summary>
        /// Constructs this class, sets the programmactic defaults
        /// </summary>
        public HPTGAFlowValidatableVariableProperty()
            : base()
        {
            _enabled = true;
            // The default blend limit is a 150 total.
            MaxTotalValue = 150.0;
        }

        /// <summary>
        /// Constructs this class, sets the programmatic defaults
        /// </summary>
        /// <param name="variableGuid"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="startingValue"></param>
        /// <param name="enabled"></param>
        /// <param name="maxTotalValue"></param>
        /// <param name="truncate"></param>
        /// <param name="precision"></param>
        public HPTGAFlowValidatableVariableProperty(double min, double max, double startingValue, Guid variableGuid, bool enabled, double maxTotalValue, bool truncate = false, int precision = -1)
            : base(min, max, startingValue, variableGuid, truncate, precision)
        {
            _enabled = enabled;
            MaxTotalValue = maxTotalValue;
        }

        #endregion // Constructor/Destructor

        #region Public Methods

        /// <summary>
        /// Gets/Sets the value of this property
        /// </summary>
        [HPTGABlendingFlowValidator("MinValue", "MaxValue", "TotalValue", "MaxTotalValue", "Enabled")]
        public override string Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Since everything is working off the flow percentage, we do not need to worry about
                // the variable id anymore
                _lastInput = value;
                // convert errors into friendly errors
                // truncate the value based on precision
                if (double.TryParse(Precision == -1 ? value : TruncateStringValue(value, Precision), out double parsedValue))
                {
                    SetProperty(ref _value, parsedValue);
                    // A new value changes the shared total, so sibling flows are revalidated as
                    // well.
                    ValidateAll();
                }
                else
                {
                    ErrorsContainer.SetErrors("Value", new List<string>() { ThermalResources.Properties.Resources.InvalidCharInput });
                    RaisePropertyChanged("Value");
                }
            }
        }
        
        /// <summary>
        /// Adds a given ReferenceProperty to the validation logic
        /// </summary>
        /// <param name="property"></param>
        public void AddReferenceProperty(ref IHPTGAFlowValidatableVariableProperty property)
        {
            if (_referenceProperties == null)
            {
                _referenceProperties = new List<IHPTGAFlowValidatableVariableProperty>();
            }
            // Duplicates are not checked, and a property added twice counts twice in the total.
            _referenceProperties.Add(property);
        }

        /// <summary>
        /// Clears all reference properties
        /// </summary>
        public void ClearReferences()
        {
            if (_referenceProperties != null)
            {
                _referenceProperties.Clear();
            }
        }

        /// <summary>
        /// Forces a validation on the given properties.  Used when one property changes that would
        /// invalidate other properties.
        /// </summary>
        public void ValidateAll()
        {
            // re-validate this property
            ReValidate();

            // re-validate all reference properties
            if (_referenceProperties != null)
            {
                foreach (var item in _referenceProperties)
                {
                    item.ReValidate();
                }
            }
        }

        #endregion // Public Methods

        #region Protected Methods

        /// <summary>
        /// Only validate a property if it is enabled
        /// </summary>
        /// <param name="propertyInfo"></param>
        /// <param name="propertyErrors"></param>
        /// <returns></returns>
        override protected bool TryValidateProperty(PropertyInfo propertyInfo, List<string> propertyErrors)
        {
            if (Enabled == false)
            {
                // A disabled flow never reports errors, whatever its value.
                return true;
            }
            else
            {
                return base.TryValidateProperty(propertyInfo, propertyErrors);
            }
        }

        #endregion // Protected Methods

        #region IDeepCopyableFrom<ValidatableProperty> Members

        /// <summary>
        /// Provides a copy of this object using the <see cref="IDeepCopyableFrom{T}"/> interface.
        /// </summary>
        /// <returns> A new <see cref="ValidatableVariableProperty"/> loaded with my values.</returns>
        public override object Clone()
        {
            HPTGAFlowValidatableVariableProperty newInstance = new HPTGAFlowValidatableVariableProperty(MinValue, MaxValue, DoubleValue, VariableGuid, Enabled, MaxTotalValue,Truncate, Precision);
            newInstance.CopyFrom(this);
            return newInstance;
        }

        /// <summary>
        /// Copies information from the passed object into this one.
        /// </summary>
        /// <param name="o">Object to copy from.</param>
        public override void CopyFrom(object o)
        {
            base.CopyFrom(o);
            CheckParameter.ForNull(o, null);

            HPTGAFlowValidatableVariableProperty castObject = o as HPTGAFlowValidatableVariableProperty;
            CheckParameter.ForAsFailure(castObject, null);

            VariableGuid = castObject.VariableGuid;
            Truncate = castObject.Truncate;
            MaxTotalValue = castObject.MaxTotalValue;
            Enabled = castObject.Enabled;
            // The reference list is copied, not shared, so the clone validates against the same
            // siblings while clearing or adding on either leaves the other's list alone.
            _referenceProperties = castObject._referenceProperties == null ? null : new List<IHPTGAFlowValidatableVariableProperty>(castObject._referenceProperties);
        }

        #endregion // IDeepCopyableFrom<ValidatableProperty> Members

    }
}
