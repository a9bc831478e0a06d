using System.Collections.Generic;

using CalroVex.PrismUtility;
using CalroVex.CommonComponents.General;
using System.Windows.Input;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    /// <summary>
    /// This is a wrapper abstraction class for a list of boolean scalar values -> really this is a true/false list on a ValueList deep copier scalar.
    /// </summary>
    class ScalarBooleanListProperty : IScalarBooleanListProperty
    {
        #region Private/Protected Member Variables

        /// <summary>
        /// Default value used for new entries in the list
        /// </summary>
        private bool defaultValue;

        /// <summary>
        /// Reference to the scalar which contains the final value
        /// </summary>
        private Scalar _scalarReference;

        /// <summary>
        /// Wrapped boolean values of the scalar list
        /// </summary>
        private List<IScalarBooleanProperty> _boolValues;

        /// <summary>
        /// Internal flag to ignore scalar changes while we are performing the scalar changes ourselves
        /// </summary>
        private bool ignoreScalarChanges;

        #endregion // Private/Protected Member Variables

        #region Constructor/Destructors

        /// <summary>
        /// Construct this class around the given scalar, will NOT make a copy of it
        /// </summary>
        /// <param name="scalar"></param>
        public ScalarBooleanListProperty(Scalar scalar)
        {
            ScalarReference = scalar;
            // This is artificial and dependent on the scalar list only containing 1 parameter
            Add = new StrongDelegateCommand<object>(OnAdd, CanAdd);
            RemoveLastBool = new StrongDelegateCommand<object>(OnRemove, CanRemove);
            ResetList = new StrongDelegateCommand<object>(OnReset);
            ResetListValues = new StrongDelegateCommand<object>(OnResetValues);

            // New entries copy the first stored value; an empty or non-list scalar leaves the
            // default false.
            if (ScalarReference.IsList && ScalarReference.Count > 0)
            {
                defaultValue = ScalarReference.GetBool(0);
            }

            BoolValues = GetBoolListFromScalar();
        }

        /// <summary>
        /// Return whether we can add more to the list
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanAdd(object arg)
        {
            // At most 48 entries: Add is allowed while 47 or fewer exist.
            return BoolValues.Count <= 47;
        }

        /// <summary>
        /// Returns whether we can remove a number from the list
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanRemove(object arg)
        {
            // At least one entry always remains.
            return BoolValues.Count > 1;
        }

        private void OnReset(object obj)
        {

            // Resets to exactly five entries of the default; the scalar events rebuild BoolValues.
            ScalarReference.Clear();
            ScalarReference.Add(defaultValue);
            ScalarReference.Add(defaultValue);
            ScalarReference.Add(defaultValue);
            ScalarReference.Add(defaultValue);
            ScalarReference.Add(defaultValue);

            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(RemoveLastBool);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(Add);
        }

        private void OnResetValues(object obj)
        {
            for (int i = 0; i < BoolValues.Count; i++)
            {
                // Only the scalar is written, and its change events push false back into the
                // wrappers.
                ScalarReference.SetValue(i, false);
            }
        }

        /// <summary>
        /// Perform the add operation
        /// </summary>
        /// <param name="obj"></param>
        private void OnAdd(object obj)
        {

            ScalarReference.Add(defaultValue);

            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(RemoveLastBool);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(Add);
        }

        /// <summary>
        /// Perform the remove operation
        /// </summary>
        /// <param name="obj"></param>
        private void OnRemove(object obj)
        {
            ScalarReference.RemoveAt(ScalarReference.Count - 1);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(RemoveLastBool);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(Add);
        }

        /// <summary>
        /// Event handler to respond to changes of the wrapped boolean properties
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Validatable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                IScalarBooleanProperty changedProperty = (IScalarBooleanProperty)sender;

                // Wrappers from a list that has been replaced may still fire, so they are looked
                // up and ignored when not found.
                int index = BoolValues.IndexOf(changedProperty);

                if (index < 0)
                {
                    // property is no longer part of the list
                    return;
                }

                if (index >= ScalarReference.Count)
                {
                    return;
                }

                // Writing only on a real difference avoids an echo loop with the scalar's change
                // event.
                if (changedProperty.Value != ScalarReference.GetBool(index))
                {
                    ScalarReference.SetValue(index, changedProperty.Value);
                }
            }
        }

        /// <summary>
        /// Returns a descriptive output for this
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (ScalarReference != null)
            {
                return ScalarReference.ToString();
            }
            else
            {
                return base.ToString();
            }
        }

        #endregion // Constructor/Destructors

        #region Public Methods

        /// <summary>
        /// Gets the index value from the index of the
        /// </summary>
        /// <param name="propertyIndex"></param>
        /// <returns></returns>
        public string GetProperty(int propertyIndex)
        {
            if (ScalarReference != null)
            {
                return ScalarReference.GetString(propertyIndex);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets/Sets the actual scalar value this is pointed to
        /// </summary>
        public Scalar ScalarReference
        {
            get { return _scalarReference; }
            private set
            {
                // Handlers are moved from the old scalar to the new one, so a replaced scalar no
                // longer drives this list.
                if (_scalarReference != null)
                {
                    _scalarReference.SuperValueChanged -= _scalarReference_SuperValueChanged;
                    _scalarReference.SuperValueArrayAugmented -= _scalarReference_SuperValueArrayAugmented;
                    _scalarReference.SuperValueArrayDiminished -= _scalarReference_SuperValueArrayDiminished;
                }
                _scalarReference = value;
                RaisePropertyChanged(nameof(ScalarReference));

                if (value != null)
                {
                    _scalarReference.SuperValueChanged += _scalarReference_SuperValueChanged;
                    _scalarReference.SuperValueArrayAugmented += _scalarReference_SuperValueArrayAugmented;
                    _scalarReference.SuperValueArrayDiminished += _scalarReference_SuperValueArrayDiminished;
                    RaisePropertyChanged("Units");
                }
            }
        }

        /// <summary>
        /// Gets/Sets the wrapped boolean values of the scalar list
        /// </summary>
        public List<IScalarBooleanProperty> BoolValues
        {
            get { return _boolValues; }
            set
            {
                // Remove the old references
                if (_boolValues != null)
                {
                    foreach (IScalarBooleanProperty wrapper in _boolValues)
                    {
                        wrapper.PropertyChanged -= Validatable_PropertyChanged;

                        // The replaced wrappers are owned here and disposed along with it.
                        wrapper.Dispose();
                    }
                }

                _boolValues = value;

                // Set the new reference
                if (_boolValues != null)
                {
                    foreach (IScalarBooleanProperty wrapper in _boolValues)
                    {
                        wrapper.PropertyChanged += Validatable_PropertyChanged;
                    }
                }
                RaisePropertyChanged(nameof(BoolValues));
            }
        }

        /// <summary>
        /// Add a new bool to the end of the list
        /// </summary>
        public ICommand Add { get; private set; }

        /// <summary>
        /// Removed the last bool from the list
        /// </summary>
        public ICommand RemoveLastBool { get; private set; }

        /// <summary>
        /// Resets the bool list to a default value
        /// </summary>
        public ICommand ResetList { get; private set; }

        /// <summary>
        /// Resets the bool list to a default value
        /// </summary>
        public ICommand ResetListValues { get; private set; }
        #endregion // Public Properties

        #region Events and Handlers

        /// <summary>
        /// Event Handler for change events on the scalar object we are wrapping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _scalarReference_SuperValueArrayDiminished(object sender, SuperValueArrayDiminishedEventArgs e)
        {
            if (!(sender is Scalar))
            {
                return;
            }

            ScalarChangedUpdate(sender as Scalar);
        }

        /// <summary>
        /// Event Handler for change events on the scalar object we are wrapping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _scalarReference_SuperValueArrayAugmented(object sender, SuperValueArrayAugmentedEventArgs e)
        {
            if (!(sender is Scalar))
            {
                return;
            }

            ScalarChangedUpdate(sender as Scalar);
        }

        /// <summary>
        /// Event Handler for change events on the scalar object we are wrapping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _scalarReference_SuperValueChanged(object sender, CalroVex.CommonComponents.General.SuperValueChangedEventArgs e)
        {
            if (ignoreScalarChanges)
            {
                return;
            }

            if (!(sender is Scalar))
            {
                return;
            }

            // The flag suppresses the change events raised while the wrappers are synced from the
            // scalar.
            ignoreScalarChanges = true;

            ScalarChangedUpdate(sender as Scalar);

            ignoreScalarChanges = false;
        }

        /// <summary>
        /// Internal function for updating when scalar gets updated
        /// </summary>
        /// <param name="scalar"></param>
        private void ScalarChangedUpdate(Scalar scalar)
        {
            // Need to do some magic
            if (scalar.IsList)
            {
                // check for size changes
                ignoreScalarChanges = true;

                // A count mismatch means entries were added or removed, so all wrappers are
                // rebuilt rather than patched.
                if (ScalarReference.Count != BoolValues.Count)
                {
                    BoolValues = GetBoolListFromScalar();
                }

                // check for value changes
                for (int i = 0; i < BoolValues.Count; i++)
                {
                    if (ScalarReference.GetBool(i) != BoolValues[i].Value)
                    {
                        BoolValues[i].Value = ScalarReference.GetBool(i);
                    }
                }

                ignoreScalarChanges = false;
            }
        }

        /// <summary>
        /// Creates a boolean list object from the current scalar we are wrapping
        /// </summary>
        /// <returns></returns>
        private List<IScalarBooleanProperty> GetBoolListFromScalar()
        {
            List<IScalarBooleanProperty> boolList = new List<IScalarBooleanProperty>();

            for (int i = 0; i < ScalarReference.Count; i++)
            {
                bool value = ScalarReference.GetBool(i);

                ScalarBooleanProperty validatable = new ScalarBooleanProperty(ScalarReference)
                {
                    Value = value
                };
                // The handler is attached here and again by the BoolValues setter, so each wrapper
                // ends up subscribed twice.
                validatable.PropertyChanged += Validatable_PropertyChanged;

                boolList.Add(validatable);
            }

            return boolList;
        }

        #endregion // Events and Handlers

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Notification event to notify the UI to changes in properties that may be bound to the UI.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Updates the UI bindings by modifying the INotifyPropertyChanged data declaration..
        /// </summary>
        /// <param name="propertyName">Name of the property to update in the binding..</param>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members

        #region IDisposable Members

        /// <summary>
        /// Dispose of self
        /// </summary>
        public void Dispose()
        {
            // Setting the list to null unhooks and disposes the wrappers; clearing the scalar then
            // detaches its events.
            BoolValues = null;

            ScalarReference = null;
        }

        #endregion // IDisposable Members
    }
}
