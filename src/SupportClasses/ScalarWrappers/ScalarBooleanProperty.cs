using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CalroVex.CommonComponents.General;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    /// <summary>
    /// Changes to the scalar must be done on the scalar UI thread. The ScalarBooleanProperty wrapper uses the Scalars 
    /// SuperValue.SuperValueChanged event to notify subscribers of changes, but the notifyChanged flag must be set on the scalar to enable the event.
    /// </summary>
    internal class ScalarBooleanProperty : IScalarBooleanProperty
    {
        private bool _isDisposed = false;
        private bool _value;
        private object _lockObject = new object();

        private Scalar _scalarReference;

        /// <summary>
        /// Builds the wrapper and reads the starting value through GetScalarBoolValue, so Int and
        /// UInt storage count as true only when equal to 1.
        /// </summary>
        public ScalarBooleanProperty(Scalar scalar)
        {
            ScalarReference = scalar;
            this._value = GetScalarBoolValue(ScalarReference);
            // No handler can be attached yet inside the constructor, so this raise only reaches
            // subscribers that exist at this point, which is none.
            RaisePropertyChanged("Value");
        }

        public override string ToString()
        {
            if (_scalarReference != null)
            {
                return _scalarReference.ToString();
            }
            else
            {
                return base.ToString();
            }
        }
        public Scalar ScalarReference
        {
            get { return _scalarReference; }
            // Detaches from the old scalar before swapping, so a replaced scalar no longer pushes
            // changes into this wrapper; null detaches without reattaching.
            private set
            {
                if (_scalarReference != null)
                {
                    _scalarReference.SuperValueChanged -= new EventHandler<SuperValueChangedEventArgs>(_scalarReference_SuperValueChanged);
                }
                _scalarReference = value;
                RaisePropertyChanged("ScalarReference");
                if (value != null)
                {
                    _scalarReference.SuperValueChanged += new EventHandler<SuperValueChangedEventArgs>(_scalarReference_SuperValueChanged);
                }
            }
        }

        /// <summary>
        /// Value does a direct update on the scalar variable stored in ScalarReference when set.  
        /// </summary>
        public bool Value
        {
            get { return _value; }
            // The field is updated and PropertyChanged raised even for list scalars, where the
            // scalar itself is left unchanged.
            set
            {
                _value = value;

                //Do not update VariableLists, this is to prevent a very slow restart due to the restratup
                //that occurs with variable scalars.
                //Variable Sections should use the Variable Section UIs instead as they know how to
                //process all the elements of the Scalar VariableList.
                if (!this.ScalarReference.IsList)
                {
                    this.ScalarReference.SetValue (value);
                }
                RaisePropertyChanged("Value");
            }
        }



        /// <summary>
        /// Changes to the scalar variable occur on the scalars UI thread when one of the SetValue methods is called. 
        /// These changes are passed via the SuperValueChanged event which includes both the new and old scalars.
        /// The wrapped scalar value is updated and a PropertyChanded event is raised to trigger the view to refresh bindings.
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _scalarReference_SuperValueChanged(object sender, SuperValueChangedEventArgs e)
        {
             // The lock and disposed flag keep a change arriving during or after Dispose from
             // touching the wrapper.
             lock (_lockObject)
            {
                if (_isDisposed)
                {
                    return;
                }
                 
                if (!(sender is Scalar))
                    return;

                // List scalars are ignored here, matching the Value setter that never writes to
                // them.
                if ((sender as Scalar).IsList)
                    return;

                var newScalar = sender as Scalar;
                try
                {
                    // If GetBool throws, the previous value is kept, but Value is still raised so
                    // bindings re-read it.
                    _value = newScalar.GetBool();
                }
                catch (Exception exc)
                {

                }
                RaisePropertyChanged("Value");
            }
        }


        /// <summary>
        /// Any storage type other than Int, UInt or Bool reads as false; for Int and UInt, 2 or 0
        /// both give false.
        /// </summary>
        private bool GetScalarBoolValue(Scalar scalar)
        {
            if (scalar.StorageType == ValueStorageType.Int)
            {
                return scalar.GetInt() == 1;
            }
            else if (scalar.StorageType == ValueStorageType.UInt)
            {
                return scalar.GetUInt() == (uint)1;
            }
            else if (scalar.StorageType == ValueStorageType.Bool)
            { 
                return scalar.GetBool();
            }
            else
                return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged == null) { return; }
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Sets the disposed flag under the same lock as the change handler, so a handler already
        /// running finishes before disposal completes.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObject)
            {
                if (_scalarReference != null)
                {
                    _scalarReference.SuperValueChanged -= new EventHandler<SuperValueChangedEventArgs>(_scalarReference_SuperValueChanged);
                }
                _isDisposed = true;
            }
        }
    }
}
