/*
 * Keeps a list-valued Scalar of doubles and a parallel list of per-element validatable wrappers in
 * step, and offers commands that grow, shrink and reset the scalar. Edits flow both ways. A
 * wrapper's "Value" change is written to the scalar at the same index. The scalar's value, grow
 * and shrink events run ScalarChangedUpdate, which rebuilds the wrapper list when the counts
 * differ and then copies each scalar element into its wrapper. The commands only touch the scalar
 * and leave DoubleValues to follow through those events, and the ignoreScalarChanges flag keeps a
 * sync from feeding back into itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CalroVex.CommonComponents.General;
using CalroVex.PrismUtility;
using System.Windows.Input;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.CommonComponents.Variables;
using CalroVex.VelroLio.SupportClasses.Validators;
using System.Windows.Threading;
using CalroVex.CommonComponents.ApplicationSupport;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    /// <summary>
    /// Changes to the scalar must be done on the scalar UI thread. The ScalarDoubleProperty wrapper uses the Scalars 
    /// SuperValue.SuperValueChanged event to notify subscribers of changes, but the notifyChanged flag must be set on the scalar to enable the event.
    /// </summary>
    internal class ScalarDoubleListProperty : IScalarDoubleListProperty
    {
        /// <summary>
        /// Value given to elements created by Add and Reset. It is taken from element 0 of the
        /// scalar at construction, and stays 0.0 when the scalar is not a list or is empty.
        /// </summary>
        private double defaultValue;
        private Scalar _scalarReference;
        private List<IValidatableScalarProperty> _doubleValues;

        private List<ILimitsPool> _limits;
        /// <summary>
        /// Set while ScalarChangedUpdate copies scalar values into the wrappers. SuperValueChanged
        /// returns early while it is set, so a scalar write caused by the sync does not start
        /// another sync.
        /// </summary>
        private bool ignoreScalarChanges;

        public ScalarDoubleListProperty(Scalar scalar, List<ILimitsPool> limits)
        {
            // The scalar is attached first so its events are wired before the wrapper list exists.
            // Limits must be assigned before GetDoubleListFromScalar runs, because each element is
            // built with it.
            this.ScalarReference = scalar;
            this.Limits = limits;
            this.Add = new StrongDelegateCommand<object>(this.OnAdd, this.CanAdd);
            this.RemoveLastDouble = new StrongDelegateCommand<object>(this.OnRemove, this.CanRemove);

            this.ResetList = new StrongDelegateCommand<object>(this.OnReset);
            this.ResetListValues = new StrongDelegateCommand<object>(this.OnResetValues);
            
            if (ScalarReference.IsList && ScalarReference.Count > 0)
                defaultValue = ScalarReference.GetDouble(0);
            // Assigning through the property subscribes each element to
            // Validatable_PropertyChanged exactly once and raises "DoubleValues".
            this.DoubleValues = GetDoubleListFromScalar();
        }

        private bool CanAdd(object arg)
        {
            // Adding is allowed while there are 47 or fewer elements, so the list can reach 48.
            // With 47 elements Add is enabled and yields 48; at 48 it is disabled.
            return this.DoubleValues.Count <= 47;
        }
        private bool CanRemove(object arg)
        {
            // At least one element is kept, which matches OnReset leaving exactly one.
            return this.DoubleValues.Count > 1;
        }
        private void OnReset(object obj)
        {
            // Shrinks the scalar to a single element holding defaultValue. Both commands are
            // re-evaluated afterwards because their CanExecute checks read DoubleValues.Count.
            ScalarReference.Clear();
            ScalarReference.Add (defaultValue);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.RemoveLastDouble, null);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.Add, null);
        }

        private void OnResetValues(object obj)
        {
            // Zeroes scalar elements by index. The loop is bounded by the wrapper count, not the
            // scalar count, and the wrappers pick up the zeros when the scalar raises
            // SuperValueChanged.
            for (int i = 0; i < DoubleValues.Count; i++)
            {
                ScalarReference.SetValue(i, 0);
            }
        }

        /// <summary>
        /// Added logic to restore the default value when a new element is added.
        /// this.DoubleValues.Add(); did not update the ScalarDoubleProperty classes referencing the list
        /// </summary>
        /// <param name="obj"></param>
        private void OnAdd(object obj)
        {
            // Only the scalar is changed here. DoubleValues is rebuilt by ScalarChangedUpdate when
            // the scalar reports its new length, and the re-evaluated CanExecute checks read that
            // count.
            ScalarReference.Add(defaultValue);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.RemoveLastDouble, null);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.Add, null);
        }

        /// <summary>
        /// Remove the last thing from the list
        /// </summary>
        /// <param name="obj"></param>
        private void OnRemove(object obj)
        {
            // Removes the scalar's last element. CanRemove blocks this on a one-element wrapper
            // list, so index Count - 1 stays valid while the scalar and wrapper counts agree.
            ScalarReference.RemoveAt(ScalarReference.Count - 1);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.RemoveLastDouble, null);
            StrongDelegateCommandHelper.ReEvaluateCanExecutCommand(this.Add, null);
        }

        /// <summary>
        /// Handles when the value of the individual value changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Validatable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Value")
            {
                var validatable = (IValidatableScalarProperty)sender;
                // A wrapper's position in DoubleValues is its index in the scalar. A wrapper from
                // a list that has since been replaced is not found and is ignored.
                var ValidatableIndex = DoubleValues.IndexOf(validatable);
                if (ValidatableIndex < 0)
                    return; //not found in list
                if (ValidatableIndex >= ScalarReference.Count)
                    return; //should not happen but just in case
                // With errors, the wrapper's DoubleValue is still written to the scalar and the
                // wrapper is revalidated. Without errors, the scalar is written only when the
                // value differs, which skips a redundant write and the change event it can bring
                // back.
                if (validatable.HasErrors)
                {
                    ScalarReference.SetValue(ValidatableIndex, validatable.DoubleValue);
                    //set the text back to what it was
                    validatable.ReValidate();

                }
                else
                {
                    if (validatable.DoubleValue != ScalarReference.GetDouble(ValidatableIndex))
                    {
                        ScalarReference.SetValue(ValidatableIndex, validatable.DoubleValue);
                    }
                }
            }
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
                    // All three handlers are detached from the old scalar before switching, so a
                    // replaced scalar no longer drives this wrapper. Dispose relies on this when
                    // it assigns null.
                    _scalarReference.SuperValueChanged -= new EventHandler<SuperValueChangedEventArgs>(_scalarReference_SuperValueChanged);
                    _scalarReference.SuperValueArrayAugmented -= new EventHandler<SuperValueArrayAugmentedEventArgs>(_scalarReference_SuperValueArrayAugmented);
                    _scalarReference.SuperValueArrayDiminished -= new EventHandler<SuperValueArrayDiminishedEventArgs>(_scalarReference_SuperValueArrayDiminished);

                }
                _scalarReference = value;
                RaisePropertyChanged("ScalarReference");
                if (value != null)
                {
                    _scalarReference.SuperValueChanged += new EventHandler<SuperValueChangedEventArgs>(_scalarReference_SuperValueChanged);
                    _scalarReference.SuperValueArrayAugmented += new EventHandler<SuperValueArrayAugmentedEventArgs>(_scalarReference_SuperValueArrayAugmented);
                    _scalarReference.SuperValueArrayDiminished += new EventHandler<SuperValueArrayDiminishedEventArgs>(_scalarReference_SuperValueArrayDiminished);
                     // Units is read from the attached scalar's VariableId, so it is re-announced
                     // whenever a scalar is attached.
                     RaisePropertyChanged("Units");
                }
            }
        }

        public List<IValidatableScalarProperty> DoubleValues
        {
            get { return _doubleValues; }
            set
            {
                // Replaced elements are unsubscribed and disposed here, so the list owns its
                // elements. Assigning null, as Dispose does, releases them all.
                if (_doubleValues != null)
                {
                    foreach (var item in this._doubleValues)
                    {
                        item.PropertyChanged -= new PropertyChangedEventHandler(Validatable_PropertyChanged);
                        item.Dispose();
                    }
                }
                _doubleValues = value;
                if (_doubleValues != null)
                {
                    foreach (var item in this._doubleValues)
                    {
                        // Elements from GetDoubleListFromScalar already carry this handler, so it
                        // is taken off first and each element is subscribed once.
                        item.PropertyChanged -= new PropertyChangedEventHandler(Validatable_PropertyChanged);
                        item.PropertyChanged += new PropertyChangedEventHandler(Validatable_PropertyChanged);
                    }

                }
                RaisePropertyChanged("DoubleValues");
            }
        }
        public List<ILimitsPool> Limits
        {
            get { return _limits; }
            set { _limits = value;
                RaisePropertyChanged("Limits");
            }
        }

        public ICommand Add { get; private set; }
        public ICommand RemoveLastDouble { get; private set; }
        public ICommand ResetList { get; private set; }
        public ICommand ResetListValues { get; private set; }
        public string Units
        {
            get
            {
                // An empty VariableId yields an empty string. Otherwise the units come from the
                // variables handler with the user's preferences and overrides. A missing handler
                // or missing preferences gives the literal "Null", and an id with no matching
                // variable throws.
                if (this.ScalarReference.VariableId != Guid.Empty)
                {
                    IVariablesHandler varHandler = AppVariablesHelper.VariablesHandler;
                    if ((varHandler == null) || (varHandler.VariablePreferences == null))
                    {
                        return "Null"; // shutting down
                    }

                    IVariableDisplay variableToUse = varHandler.GetVariable(this.ScalarReference.VariableId);
                    if (variableToUse == null)
                    {
                        throw new System.ArgumentNullException("variable");
                    }

                    return variableToUse.GetCurrentUnits(varHandler.VariablePreferences, varHandler.UserOverrides);
                }
                else
                {
                    return "";
                }
            }
        }

        private void _scalarReference_SuperValueArrayDiminished(object sender, SuperValueArrayDiminishedEventArgs e)
        {
            // Growth and shrinkage are not filtered by ignoreScalarChanges, so a length change
            // always reaches ScalarChangedUpdate and can rebuild the wrappers.
            if (!(sender is Scalar))
                return;

            
            ScalarChangedUpdate(sender as Scalar);

            
        }

        private void _scalarReference_SuperValueArrayAugmented(object sender, SuperValueArrayAugmentedEventArgs e)
        {
            if (!(sender is Scalar))
                return;

            ScalarChangedUpdate(sender as Scalar);
        }

        void _scalarReference_SuperValueChanged(object sender, SuperValueChangedEventArgs e)
        {
            if (ignoreScalarChanges)
                return;
            if (!(sender is Scalar))
                return;
            // The flag brackets the whole update. ScalarChangedUpdate clears it on its own exit
            // for list scalars, and it is cleared again here for non-list scalars, where that
            // method does nothing.
            ignoreScalarChanges = true;

            ScalarChangedUpdate(sender as Scalar);

            ignoreScalarChanges = false;
        }

        private void ScalarChangedUpdate(Scalar scalar)
        {
            // Non-list scalars are ignored. A length mismatch rebuilds every wrapper from the
            // scalar. Each wrapper whose value differs from its element is then updated; for
            // example, scalar [1.0, 2.5] with wrappers [1.0, 2.0] rewrites only index 1.
            if (scalar.IsList)
            {
                // The flag is set while the wrappers are synced and cleared afterwards, so later
                // value changes of the scalar still reach the wrappers.
                ignoreScalarChanges = true;
                //update validatables
                if (ScalarReference.Count != DoubleValues.Count)
                {
                    DoubleValues = GetDoubleListFromScalar();
                }
                for (int i=0; i< DoubleValues.Count; i++)
                {
                    if (ScalarReference.GetDouble(i) != DoubleValues[i].DoubleValue)
                    {
                        DoubleValues[i].DoubleValue = ScalarReference.GetDouble(i);
                    }
                }

                ignoreScalarChanges = false;
            }
            
        }

        private List<IValidatableScalarProperty> GetDoubleListFromScalar()
        {
            List<IValidatableScalarProperty> retValue = new List<IValidatableScalarProperty>();
            // Creates one wrapper per scalar element, each sharing this scalar and Limits. The
            // element's value is seeded before the handler is attached, so seeding does not write
            // back to the scalar.
            for (int i=0; i< ScalarReference.Count; i++)
            {
                double value = ScalarReference.GetDouble(i);
                var val = new ValidatableScalarProperty(this.ScalarReference, this.Limits);
                val.DoubleValue = value;
                val.PropertyChanged += new PropertyChangedEventHandler(Validatable_PropertyChanged);
                retValue.Add(val);
            }
            return retValue;
        }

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

        public void Dispose()
        {
            // The wrappers are released first, then the three scalar handlers are detached by
            // assigning null.
            DoubleValues = null;
            ScalarReference = null;
        }

    }
}
