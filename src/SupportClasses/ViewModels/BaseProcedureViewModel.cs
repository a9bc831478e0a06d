/*
 * Exposes a procedure's scalars to WPF bindings as six typed property lists and keeps them in step
 * with a scalar bucket and a results doc. Assigning the bucket or the limits rebuilds every list
 * by walking the bucket and sorting each scalar by storage type, list-ness, numeric flag and
 * variable metadata. Each list setter disposes and empties the previous list and moves its lookup
 * handler to the new one. When a list raises OnGettingScalarProperty for an id it lacks, the
 * matching handler adds the scalar to the bucket if needed and appends a wrapper. Bucket, doc and
 * variable preference events turn into property change notifications, and Dispose nulls every
 * property so the setters unwire all events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Effects;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.CommonComponents.Variables;

using CalroVex.VelroLio.SupportClasses.ScalarWrappers;
using CalroVex.VelroLio.SupportClasses.Validators;
using CalroVex.Utils;
using CalroVex.Utils.MainApp;

namespace CalroVex.VelroLio.SupportClasses.ViewModels
{
    public class BaseProcedureViewModel : IBaseProcedureViewModel, INotifyPropertyChanged, IDisposable
    {
        #region Private Variables
        /// <summary>
        /// Held so Dispose can unsubscribe from the same handler instance it subscribed to in the
        /// constructor.
        /// </summary>
        private IVariablesHandler _variablesHandler;
        private ScalarBucket _scalarBucket;
        private List<ILimitsPool> _limits;
        private UserLevels _userLevel;

        private ScalarPropertyList<IValidatableScalarProperty> _validatableProperties;
        private ScalarPropertyList<IScalarBooleanProperty> _booleanProperties;
        private ScalarPropertyList<IScalarDoubleListProperty> _listScalars;
        private ScalarPropertyList<IScalarStringProperty> _stringProperties;
        private ScalarPropertyList<IScalarBooleanListProperty> _boolListScalars;
        private ScalarPropertyList<IScalarScalarListProperty> _scalarListScalars;

        private IResultsDoc _doc;
        private ProcedureType _procedureType;
        private int _rampType;

        #endregion

        #region Constructors
        /// <summary>
        /// The doc must be non-null and implement IHasProcedure, or the casts below throw. Setting
        /// the bucket builds the lists while Limits is still null. The Limits setter that follows
        /// rebuilds them, so the final lists carry the limits.
        /// </summary>
        public BaseProcedureViewModel(IResultsDoc doc, ScalarBucket bucket, List<ILimitsPool> limits)
        {
            this.ProcedureScalarBucket = bucket;
            this.Limits = limits;
            // Read once at construction; nothing in this class updates it later.
            this.UserLevel = App.UserLevel;
            this.Doc = doc;
            // When the procedure is missing, ProcedureType and RampType keep their default values.
            if (((IHasProcedure)this.Doc).Procedure != null)
            {
                this.ProcedureType = ((IHasProcedure)this.Doc).Procedure.ProcedureType;
                this.RampType = ((IHasProcedure)this.Doc).Procedure.RampType;
            }

            _variablesHandler = AppVariablesHelper.VariablesHandler;
            if (_variablesHandler != null)
            {
                this._variablesHandler.VariablePreferences.PreferenceChanged += VariablePreferences_PreferenceChanged;
            }
            
        }

        /// <summary>
        /// Only tells views to re-read the thumbnail text; the scalar lists are not rebuilt on
        /// preference changes.
        /// </summary>
        private void VariablePreferences_PreferenceChanged(object sender, VariablePreferenceEventArgs e)
        {
            this.RaisePropertyChanged("ThumbnailString");
        }

        #endregion

        #region Public Events

        public ScalarBucket ProcedureScalarBucket
        {
            get { return _scalarBucket; }
            // The old bucket is unsubscribed first so it stops calling MainBucketChanged on this
            // view model. Assigning null leaves the current lists untouched; Dispose clears them
            // separately.
            protected set
            {
                if (_scalarBucket != null)
                    this.ProcedureScalarBucket.Events.OnChanged -= MainBucketChanged;
                _scalarBucket = value;
                if (_scalarBucket != null)
                {
                    this.ProcedureScalarBucket.Events.OnChanged += MainBucketChanged;
                    RefreshScalarLists();
                }

                this.RaisePropertyChanged("ProcedureScalarBucket");
            }
        }

        /// <summary>
        /// Bucket events arrive in batches. Each array augmented or diminished event in the batch
        /// triggers its own rebuild: a batch holding one of each rebuilds twice, and each rebuild
        /// disposes the lists from the previous one.
        /// </summary>
        private void MainBucketChanged(object sender, MultipleEventArgs e)
        {
            for (int i = 0; i < e.Count; i++)
            {
                if (e[i] is ScalarArrayAugmentedEventArgs)
                    RefreshScalarLists();
                if (e[i] is ScalarArrayDiminishedEventArgs)
                    RefreshScalarLists();
            }

            // Raised for every batch, including plain value changes, so sorted views and the
            // thumbnail refresh even when the list structure is unchanged.
            this.RaisePropertyChanged("AllScalars");
            this.RaisePropertyChanged("ThumbnailString");
        }

        public List<ILimitsPool> Limits
        {
            get { return _limits; }
            // Rebuilds even when the same instance is assigned again, because the numeric wrappers
            // capture the limits at creation. With no bucket the rebuild returns at once.
            set
            {
                _limits = value;
                RefreshScalarLists();
                this.RaisePropertyChanged("Limits");
            }
        }

        public UserLevels UserLevel
        {
            get { return _userLevel; }
            private set
            {
                _userLevel = value;
                this.RaisePropertyChanged("UserLevel");
            }
        }

        public ScalarPropertyList<IValidatableScalarProperty> ValidatableProperties
        {
            get { return _validatableProperties; }
            // Old items are disposed and the old list emptied, so anything still holding the
            // previous list sees no disposed wrappers.
            private set
            {
                //Unwire events and cleanup existing objects
                if (ValidatableProperties != null)
                {
                    foreach (var validatable in ValidatableProperties)
                        validatable.Dispose();

                    _validatableProperties.OnGettingScalarProperty -=
                        OnGettingValidatablePropertyFromList;

                    ValidatableProperties.Clear();
                }

                _validatableProperties = value;

                //Wire events and prep list
                if (_validatableProperties != null)
                {
                    _validatableProperties.OnGettingScalarProperty +=
                        OnGettingValidatablePropertyFromList;
                }

                this.RaisePropertyChanged("ValidatableProperties");
            }
        }

        /// <summary>
        /// Lazily creates a wrapper when the list is asked for an id it does not hold, creating the
        /// scalar in the bucket first if it is absent. The FirstOrDefault check keeps one wrapper
        /// per id. Unlike the rebuild, this path does not check whether the scalar is numeric or
        /// has a known variable.
        /// </summary>
        private void OnGettingValidatablePropertyFromList(Guid scalarId)
        {
            IValidatableScalarProperty prop = _validatableProperties.FirstOrDefault(x => x.ScalarReference.Id == scalarId);
            if (prop == null)
            {
                //Make sure the scalar exists
                if (!this.ProcedureScalarBucket.Contains(scalarId))
                    this.ProcedureScalarBucket.Add(scalarId);

                //Add the missing scalar
                _validatableProperties.Add(new ValidatableScalarProperty(this.ProcedureScalarBucket.Get(scalarId),
                    this.Limits));
            }
        }
        /// <summary>  Used in the thumbnail to show a list of booleans as a text value.</summary>
        public ScalarPropertyList<IScalarBooleanProperty> BooleanProperties
        {
            get { return _booleanProperties; }
            // Same replace sequence as ValidatableProperties: unwire the handler, dispose the
            // items, clear the old list, then wire the new one.
            private set
            {
                if (_booleanProperties != null)
                {
                    _booleanProperties.OnGettingScalarProperty -=
                        OnGettingScalarBooleanPropertyFromList;

                    foreach (var validatable in BooleanProperties)
                        validatable.Dispose();

                    _booleanProperties.Clear();
                }

                _booleanProperties = value;

                if (_booleanProperties != null)
                {
                    _booleanProperties.OnGettingScalarProperty +=
                        OnGettingScalarBooleanPropertyFromList;
                }

                this.RaisePropertyChanged("BooleanProperties");
            }
        }

        /// <summary>
        /// Boolean counterpart of the lazy add. No limits are passed, and the scalar's storage type
        /// is not checked before wrapping.
        /// </summary>
        private void OnGettingScalarBooleanPropertyFromList(Guid scalarId)
        {
            IScalarBooleanProperty prop = _booleanProperties.FirstOrDefault(x => x.ScalarReference.Id == scalarId);
            if (prop == null)
            {
                //Make sure the scalar exists
                if (!this.ProcedureScalarBucket.Contains(scalarId))
                    this.ProcedureScalarBucket.Add(scalarId);

                //Add the missing scalar
                _booleanProperties.Add(new ScalarBooleanProperty(this.ProcedureScalarBucket.Get(scalarId)));
            }
        }

        /// <summary>
        /// Needs a non-null bucket. Each get copies the bucket into a fresh list. OrderBy is a
        /// stable sort, so scalars with equal display names keep their bucket order.
        /// </summary>
        public List<Scalar> AllScalars
        {
            get
            {
                var scalars = new List<Scalar>();
                foreach (Scalar scalar in this.ProcedureScalarBucket)
                {
                    scalars.Add(scalar);
                }

                //Order based on the displayable name (should be a temp fix until method forced)
                scalars = scalars.OrderBy(x => x.DisplayableName).ToList();

                return scalars;
            }
        }

        /// <summary>Used for list scalars that should be displayed in an itemscontrol with TailrontSlimEntryControl for each Scalar</summary>
        public ScalarPropertyList<IScalarDoubleListProperty> ListScalars
        {
            get { return _listScalars; }
            // Disposes the old wrappers before unsubscribing and clearing, the same replace
            // sequence as the other list setters.
            private set
            {
                //Unwire events and cleanup existing objects
                if (_listScalars != null)
                {
                    foreach (var listScalar in _listScalars)
                        listScalar.Dispose();

                    _listScalars.OnGettingScalarProperty -= OnGettingDoubleListPropertyFromList;
                    _listScalars.Clear();
                }

                _listScalars = value;

                //Wire events and prep list
                if (_listScalars != null)
                    _listScalars.OnGettingScalarProperty += OnGettingDoubleListPropertyFromList;

                this.RaisePropertyChanged("ListScalars");
            }
        }

        /// <summary>
        /// Numeric list counterpart of the lazy add; it passes the current Limits, as the rebuild
        /// does.
        /// </summary>
        private void OnGettingDoubleListPropertyFromList(Guid scalarId)
        {
            var binding = _listScalars.FirstOrDefault(x => x.ScalarReference.Id == scalarId);
            if (binding == null)
            {
                //Make sure the scalar exists
                if (!this.ProcedureScalarBucket.Contains(scalarId))
                    this.ProcedureScalarBucket.Add(scalarId);

                //Add the missing scalar
                _listScalars.Add(new ScalarDoubleListProperty(this.ProcedureScalarBucket.Get(scalarId), this.Limits));
            }
        }

        /// <summary>Used in the thumbnail to show a string value.Currently only used as the range on the dta wizard</summary>
        public ScalarPropertyList<IScalarStringProperty> StringProperties
        {
            get { return _stringProperties; }
            // Follows the same dispose, unwire, clear and rewire sequence as the other list
            // setters.
            private set
            {
                //Unwire events and cleanup existing objects
                if (_stringProperties != null)
                {
                    foreach (var validatable in StringProperties)
                        validatable.Dispose();

                    _stringProperties.OnGettingScalarProperty -=
                        OnGettingStringPropertyFromList;

                    _stringProperties.Clear();
                }

                _stringProperties = value;

                //Wire events and prep list
                if (_stringProperties != null)
                {
                    _stringProperties.OnGettingScalarProperty +=
                        OnGettingStringPropertyFromList;
                }

                this.RaisePropertyChanged("StringProperties");
            }
        }

        /// <summary>
        /// Adds a string wrapper for an unknown id after ensuring the scalar exists in the bucket.
        /// </summary>
        private void OnGettingStringPropertyFromList(Guid scalarId)
        {
            IScalarStringProperty prop = _stringProperties.FirstOrDefault(x => x.ScalarReference.Id == scalarId);
            if (prop == null)
            {
                //Make sure the scalar exists
                if (!this.ProcedureScalarBucket.Contains(scalarId))
                    this.ProcedureScalarBucket.Add(scalarId);

                //Add the missing scalar
                _stringProperties.Add(new ScalarStringProperty(this.ProcedureScalarBucket.Get(scalarId)));
            }
        }

        /// <summary>Used to get to boolean list values.  Useful if you want to display each one with storagetype custom template makes more sense in some cases </summary>
        public ScalarPropertyList<IScalarBooleanListProperty> BoolListScalars
        {
            get { return _boolListScalars; }
            // Replaces the boolean list collection using the same sequence as the other list
            // setters.
            private set
            {
                //Unwire events and cleanup existing objects
                if (_boolListScalars != null)
                {
                    foreach (var listScalar in _boolListScalars)
                        listScalar.Dispose();

                    _boolListScalars.OnGettingScalarProperty -= OnGettingBooleanListPropertyFromList;
                    _boolListScalars.Clear();
                }

                _boolListScalars = value;

                //Wire events and prep list
                if (_boolListScalars != null)
                    _boolListScalars.OnGettingScalarProperty += OnGettingBooleanListPropertyFromList;

                this.RaisePropertyChanged("BoolListScalars");
            }
        }

        /// <summary>
        /// Lazy add for boolean lists, keyed by scalar id like the others.
        /// </summary>
        private void OnGettingBooleanListPropertyFromList(Guid scalarId)
        {
            var binding = _boolListScalars.FirstOrDefault(x => x.ScalarReference.Id == scalarId);
            if (binding == null)
            {
                //Make sure the scalar exists
                if (!this.ProcedureScalarBucket.Contains(scalarId))
                    this.ProcedureScalarBucket.Add(scalarId);

                //Add the missing scalar
                _boolListScalars.Add(new ScalarBooleanListProperty(this.ProcedureScalarBucket.Get(scalarId)));
            }
        }

        /// <summary>Used mostly within custom templates to access list scalars addressed as variable lists </summary>
        public ScalarPropertyList<IScalarScalarListProperty> ScalarListScalars
        {
            get { return _scalarListScalars; }
            // Replaces the variable list collection; the old wrappers are disposed before the list
            // is cleared.
            private set
            {
                //Unwire events and cleanup existing objects
                if (_scalarListScalars != null)
                {
                    foreach (var listScalar in _scalarListScalars)
                        listScalar.Dispose();

                    _scalarListScalars.OnGettingScalarProperty -= OnGettingScalarListPropertyFromList;
                    _scalarListScalars.Clear();
                }

                _scalarListScalars = value;

                //Wire events and prep list
                if (_scalarListScalars != null)
                    _scalarListScalars.OnGettingScalarProperty += OnGettingScalarListPropertyFromList;

                this.RaisePropertyChanged("ScalarListScalars");
            }
        }

        /// <summary>
        /// Lazy add for variable list scalars. The variable is not checked to be a variable list
        /// here, unlike in the rebuild.
        /// </summary>
        private void OnGettingScalarListPropertyFromList(Guid scalarId)
        {
            var binding = _scalarListScalars.FirstOrDefault(x => x.ScalarReference.Id == scalarId);
            if (binding == null)
            {
                //Make sure the scalar exists
                if (!this.ProcedureScalarBucket.Contains(scalarId))
                    this.ProcedureScalarBucket.Add(scalarId);

                //Add the missing scalar
                _scalarListScalars.Add(new ScalarScalarListProperty(this.ProcedureScalarBucket.Get(scalarId)));
            }
        }

        /// <summary>
        /// Derived classes override this to build their summary text. The base raises its change
        /// notification on bucket batches and on variable preference changes.
        /// </summary>
        public virtual string ThumbnailString
        {
            get { return ""; }
        }

        public IResultsDoc Doc
        {
            get { return _doc; }
            // Only untransacted doc changes are forwarded, and they go to the virtual docChanged
            // so derived overrides receive them. Assigning null just unwires.
            private set
            {
                if (_doc != null)
                {
                    Doc.Events.OnChangedUntransacted -= docChanged;
                }
                _doc = value;
                if (value != null)
                {
                    Doc.Events.OnChangedUntransacted += docChanged;
                }

                this.RaisePropertyChanged("Doc");
            }
        }

        /// <summary>Type of procedure assigned to the doc</summary>
        public ProcedureType ProcedureType
        {
            get { return _procedureType; }
            protected set
            {
                _procedureType = value;
                this.RaisePropertyChanged("ProcedureType");
            }
        }

        /// <summary>Type of ramp assigned to the doc</summary>
        public int RampType
        {
            get { return _rampType; }
            protected set
            {
                _rampType = value;
                this.RaisePropertyChanged("RampType");
            }
        }

        /// <summary>
        /// True when there is no doc, no procedure or the procedure has no express-mode scalar.
        /// Otherwise it is the negation of that scalar's boolean, so express mode on means
        /// UnlimitedMode is false.
        /// </summary>
        public bool UnlimitedMode
        {
            // Computed on every read and never announced through PropertyChanged, so bindings see
            // a new value only when something else makes them re-read. The express mode scalar
            // must be a SuperValue, or the cast throws.
            get
            {
                if (this.Doc == null || ((IHasProcedure)this.Doc).Procedure == null ||
                    !((IHasProcedure)this.Doc).Procedure.ScalarPool.ContainsScalar(ScalarIds.ProcedureExpressMode))
                    return true;

                //This is to read value and assume its right
                return !(( SuperValue )((IHasProcedure)this.Doc).Procedure.ScalarPool.GetScalar(ScalarIds.ProcedureExpressMode)).GetBool();
            }
        }

        #endregion

        #region Interface Implementations
        /// <summary>
        /// Empty hook that derived view models override to react to untransacted doc changes.
        /// </summary>
        protected virtual void docChanged(object sender, SingleEventArgs e)
        {
        }

        /// <summary>
        /// A scalar can land in several lists at once. For example, a boolean list scalar matches
        /// both the Boolean storage check and the list check, so it appears in BooleanProperties
        /// and BoolListScalars.
        /// </summary>
        private void RefreshScalarLists()
        {
            // It's possible for model to get created before the bucket, but does not prevent the window from opening.  We don't want to do anything without a valid bucket
            if (ProcedureScalarBucket == null)
                return;

            // If we don't clear out the old ones, we end up with two scalarlistitems in our list                
            ScalarPropertyList<IScalarDoubleListProperty> bindings = new ScalarPropertyList<IScalarDoubleListProperty>();
            ScalarPropertyList<IScalarBooleanProperty> boolBindings = new ScalarPropertyList<IScalarBooleanProperty>();
            ScalarPropertyList<IValidatableScalarProperty> validations = new ScalarPropertyList<IValidatableScalarProperty>();
            ScalarPropertyList<IScalarBooleanListProperty> boolListBindings = new ScalarPropertyList<IScalarBooleanListProperty>();
            ScalarPropertyList<IScalarStringProperty> stringBindings = new ScalarPropertyList<IScalarStringProperty>();
            ScalarPropertyList<IScalarScalarListProperty> scalarListBindings = new ScalarPropertyList<IScalarScalarListProperty>();

            //Build the binding list and the double validation list hitting all numeric lists and scalars with the right Limit set 
            foreach (Scalar scalar in this.ProcedureScalarBucket)
            {
                // Only numeric, non-list scalars whose variable resolves become validatable, so
                // these are the only scalars the Prop helpers below can read.
                if (scalar != null && scalar.IsNumeric && scalar.HasVariable && !scalar.IsList)
                {
                    if (AppVariablesHelper.VariablesHandler.GetVariable(scalar.VariableId) != null)
                        validations.Add(new ValidatableScalarProperty(scalar, Limits));
                }

                if (scalar != null && scalar.StorageType == ValueStorageType.Boolean)
                {
                    boolBindings.Add(new ScalarBooleanProperty(scalar));
                }

                if (scalar != null && scalar.StorageType == ValueStorageType.String)
                {
                    stringBindings.Add(new ScalarStringProperty(scalar));
                }

                // Numeric list scalars receive the limits here, like the validatable single
                // values.
                if (scalar.IsList && scalar.IsNumeric)
                {
                    bindings.Add(new ScalarDoubleListProperty(scalar, Limits));
                }

                if (scalar.IsList && scalar.StorageType == ValueStorageType.Boolean)
                {
                    boolListBindings.Add(new ScalarBooleanListProperty(scalar));
                }

                // The lookup runs for every scalar, whatever HasVariable says. A scalar whose
                // variable is a variable list also gets a wrapper here, even if it already landed
                // in another list.
                IVariableDisplay variable = AppVariablesHelper.VariablesHandler.GetVariable(scalar.VariableId);
                if (variable != null && variable.IsVariableList)
                {
                    scalarListBindings.Add(new ScalarScalarListProperty(scalar));
                }

            }
            // Each assignment disposes and empties the list it replaces and raises its own
            // notification, in this fixed order.
            this.ListScalars = bindings;
            this.BooleanProperties = boolBindings;
            this.ValidatableProperties = validations;
            this.StringProperties = stringBindings;
            this.BoolListScalars = boolListBindings;
            this.ScalarListScalars = scalarListBindings;
        }

        /// <summary>
        /// Reads through ValidatableProperties, keyed by scalar name. The value is returned as the
        /// wrapper's string form.
        /// </summary>
        protected string PropValue(string scalarName)
        {
            return ValidatableProperties[scalarName].Value;
        }

        /// <summary>
        /// Converts the integer form with ToString, so the text follows the current culture's
        /// formatting.
        /// </summary>
        protected string PropValueInt(string scalarName)
        {
            return ValidatableProperties[scalarName].ValueAsInt.ToString();
        }

        /// <summary>
        /// Returns the unit text of the validatable wrapper for the named scalar.
        /// </summary>
        protected string PropUnits(string scalarName)
        {
            
            return ValidatableProperties[scalarName].Units;
        }

        /// <summary>
        /// Joins the two with no separator: a value of 5 with units mV gives 5mV.
        /// </summary>
        protected string PropValueUnits(string scalarName)
        {
            return $"{this.PropValue(scalarName)}{this.PropUnits(scalarName)}";
        }

        /// <summary>
        /// Gives derived classes the variable metadata behind a validatable scalar, from the same
        /// name lookup.
        /// </summary>
        protected IVariableDisplay PropVariable(string scalarName)
        {

            return ValidatableProperties[scalarName].Variable;
        }

        #endregion

        #region Assorted Methods

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no explicit argument the caller's member name is used; every call in this class
        /// passes the name explicitly. With no subscribers, nothing is raised.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Dispose
        /// <summary>
        /// The bucket is released first, which drops its OnChanged subscription and makes the
        /// following Limits assignment skip the rebuild. Nulling each list then disposes its
        /// wrappers and unwires the lookup handlers. An override that skips this method leaves all
        /// of these subscriptions in place.
        /// </summary>
        public virtual void Dispose()
        {
            ProcedureScalarBucket = null;
            this.Limits = null;
            this.ValidatableProperties = null;
            this.ListScalars = null;
            this.BooleanProperties = null;
            this.StringProperties = null;
            this.BoolListScalars = null;
            this.ScalarListScalars = null;

            this.Doc = null;

            // Unsubscribes through the stored handler, the same instance the constructor
            // subscribed to.
            if (this._variablesHandler != null)
            {
                this._variablesHandler.VariablePreferences.PreferenceChanged -= VariablePreferences_PreferenceChanged;
            }
            _variablesHandler = null;
        }
        #endregion
    }
}
