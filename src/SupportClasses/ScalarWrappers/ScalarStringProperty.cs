using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using CalroVex.CommonComponents.General;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    /// <summary>
    /// Changes to the scalar must be done on the scalar UI thread. The ScalarBooleanProperty wrapper uses the Scalars 
    /// SuperValue.SuperValueChanged event to notify subscribers of changes, but the notifyChanged flag must be set on the scalar to enable the event.
    /// </summary>
    internal class ScalarStringProperty : IScalarStringProperty
    {
        private bool _isDisposed = false;
        private String _value;
        private object _lockObject = new object();

        private Scalar _scalarReference;

        /// <summary>
        /// GetString is read after attaching, so a change between the two is also delivered to the
        /// handler.
        /// </summary>
        public ScalarStringProperty(Scalar scalar)
        {
            ScalarReference = scalar;
            this._value = scalar.GetString();
            RaisePropertyChanged("Value");
        }

        public override String ToString()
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
        public string Value
        {
            get { return this._value; }
            // Always writes to the scalar, unlike the boolean wrapper which skips list scalars.
            set
            {
                this._value = value;
                this.ScalarReference.SetValue(value);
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
            // The lock and disposed flag stop late changes from updating a disposed wrapper.
            lock (_lockObject)
            {
                if (_isDisposed)
                {
                    return;
                }

                if (!(sender is Scalar))
                    return;


                var newScalar = sender as Scalar;
                try
                {
                    // If GetString throws, the old text stays but Value is still raised.
                    _value = newScalar.GetString();
                }
                catch (Exception exc)
                {

                }
                RaisePropertyChanged("Value");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged == null) { return; }
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Detaches under the lock shared with the handler so no update runs after disposal
        /// returns.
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
