using System;

using CalroVex.PrismUtility;
using CalroVex.CommonComponents.General;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.VelroLio.SupportClasses.Validators
{
    /// <summary>
    /// Wrapper pass-through class around IValidatableProperty, based on the gas mix selection, it is able to invalidate the compatibility off of HPTGA validation, it is a bit more intense on processing
    /// </summary>
    [Serializable]
    public class HPTGAGasEnableValidatableProperty : ValidatableNotificationObject, IHPTGAGasEnableValidatableProperty
    {
        #region Private Member Variables

        /// <summary>
        /// Gas enable flag
        /// </summary>
        private bool _enabled;
        /// <summary>
        /// Gas mix compatibility flag
        /// </summary>
        private bool _compatible;

        #endregion // Private Member Variables
        
        #region Constructor/Destructors
        
        /// <summary>
        /// Construct this class with the given parameters
        /// </summary>
        /// <param name="enabled">Whether the property is enabled or not</param>
        /// <param name="compatible">Whether this property is compatible with the current selection or not</param>
        public HPTGAGasEnableValidatableProperty(bool enabled, bool compatible)
        {
            Enabled = enabled;
            Compatible = compatible;
        }

        /// <summary>
        /// Construct this class with defaults
        /// </summary>
        public HPTGAGasEnableValidatableProperty()
        {
            // The fields are set directly, so a default-constructed object is not validated until
            // a flag changes.
            _enabled = false;
            _compatible = true;
        }
        
        #endregion // Constructor/Destructor

        #region Public Methods

        /// <summary>
        /// Gets/Sets whether the gas property is enabled or not
        /// </summary>
        [HPTGAGasEnableValidator("Compatible")]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                RaisePropertyChanged("Enabled");
                // The Enabled validator reads Compatible, so any change of either flag reruns
                // validation.
                ReValidate();
            }
        }

        /// <summary>
        /// Gets/Sets whether the gas property is compatible with the current selection or not
        /// </summary>
        public bool Compatible
        {
            get { return _compatible; }
            set
            {
                _compatible = value;
                ReValidate();
            }
        }

        /// <summary>
        /// Gets the invalid test
        /// </summary>
        public string ValidText
        {
            get
            {
                return Resources.IncompatibleGases;
            }
        }

        #endregion // Public Methods

        #region IDeepCopyableFrom<HPTGAGasEnableValidatableProperty>

        /// <summary>
        /// Provides a copy of this object using the <see cref="IDeepCopyableCloneable"/> interface.
        /// </summary>
        /// <returns> A new <see cref="HPTGAGasEnableValidatableProperty"/> loaded with my values.</returns>
        public object Clone()
        {
            HPTGAGasEnableValidatableProperty newInstance = new HPTGAGasEnableValidatableProperty();
            newInstance.CopyFrom(this);
            return newInstance;
        }

        /// <summary>
        /// Copies information from the passed object into this one.
        /// </summary>
        /// <param name="o">Object to copy from.</param>
        public void CopyFrom(object o)
        {
            CheckParameter.ForNull(o, null);

            HPTGAGasEnableValidatableProperty castObject = o as HPTGAGasEnableValidatableProperty;
            CheckParameter.ForAsFailure(castObject, null);

            // Enabled is copied straight into the field so only the Compatible setter triggers a
            // single revalidation, after both flags are set.
            _enabled = castObject.Enabled;
            Compatible = castObject.Compatible;
        }

        #endregion // IDeepCopyableFrom<HPTGAGasEnableValidatableProperty>

        #region IDisposable Members

        /// <summary>
        /// Dispose of this class
        /// </summary>
        public void Dispose()
        {
        }

        #endregion // IDisposable Members
        #region IValidatableProperty

        /// <summary>
        /// Force revalidation on this property and send to VME
        /// </summary>
        public void ReValidate()
        {
            ValidateProperties();
        }

        #endregion // IValidatableProperty
    }
}
