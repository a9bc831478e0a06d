/*
 * Presents a scalar whose numeric value selects one entry from the member list of its parent
 * variable. Init looks up the parent variable and, when it is a variable list, fills ScalarIds
 * with the member ids and ScalarStrings with their display texts. SelectedScalar turns the
 * scalar's value into an index into ScalarIds. Two handlers watch the scalar: one re-runs Init on
 * every value change, and the other re-announces SelectedScalar and SelectedVariableCurrentUnit so
 * bindings re-read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalroVex.CommonComponents.General;
using System.Runtime.CompilerServices;
using CalroVex.VelroLio.SupportClasses.Validators;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.CommonComponents.Variables;
using System.Collections.ObjectModel;
using CalroVex.CommonComponents.ApplicationSupport;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    /// <summary>
    /// Changes to the scalar must be done on the scalar UI thread. The ScalarDoubleProperty wrapper uses the Scalars 
    /// SuperValue.SuperValueChanged event to notify subscribers of changes, but the notifyChanged flag must be set on the scalar to enable the event.
    /// </summary>
    internal class ScalarScalarListProperty : ValidatableScalarProperty, IScalarScalarListProperty
    {
        private Scalar _scalarReference;       
        /// <summary>
        /// Set while Init runs from the change handler, so a change raised during Init does not
        /// start Init again.
        /// </summary>
        private bool ignoreScalarChanges;

        public List<Guid> ScalarIds { get; private set; }
        public ObservableCollection<String> ScalarStrings { get; private set;  }

        /// <summary>
        /// The base class is given an empty limits list. Init must run before the subscription
        /// below, because Init assigns ScalarReference.
        /// </summary>
        public ScalarScalarListProperty(Scalar scalar) : base(scalar, new List<ILimitsPool>() )
        {
            Init (scalar);
            this.ScalarReference.SuperValueChanged += OnScalarValueChanged;
        }

        private void OnScalarValueChanged(object sender, SuperValueChangedEventArgs e)
        {
            this.RaisePropertyChanged("SelectedScalar");
            this.RaisePropertyChanged("SelectedVariableCurrentUnit");
        }

        private void Init (Scalar scalar)
        {
            this.ScalarReference = scalar;
            IVariablePreferences varPref = ApplicationHelper.VariablePreferences;
            IVariablesHandler varHandler =  AppVariablesHelper.VariablesHandler;
            IVariableDisplay scalarParentVariable = varHandler.GetVariable(scalar.VariableId);
            this.ScalarStrings = new ObservableCollection<string>();
            // When the parent is not a variable list, ScalarStrings stays empty and ScalarIds
            // keeps whatever it held before. Each member id adds one string at the same position,
            // an empty string when the id has no variable, so ScalarStrings and ScalarIds line up
            // by index.
            if (scalarParentVariable.IsVariableList)
            {
                ScalarIds = scalarParentVariable.GetVariableIds();
                foreach (Guid scalarId in ScalarIds)
                {
                    IVariableDisplay variable = varHandler.GetVariable(scalarId);
                    ScalarStrings.Add (variable != null ? MakeText (variable, varPref, null, true) : string.Empty);
                }
            }
        }

        private string MakeText(IVariableDisplay variableToUse, IVariablePreferences preferences, VariableOverrideCollection overrides, bool includeUnits)
        {
            // Builds the text from the current name, adding the units in parentheses when
            // includeUnits is set and units exist. For example, name Flow with units mL/min gives
            // "Flow (mL/min)", and with no units just "Flow".
            string strName = variableToUse.GetCurrentName(preferences, "{0}", overrides);
            string strUnits = variableToUse.GetCurrentUnits(preferences, overrides);
            StringBuilder sb = new StringBuilder(strName);
            if (includeUnits && !string.IsNullOrEmpty(strUnits))
            {
                sb.Append(" (");
                sb.Append(strUnits);
                sb.Append(")");
            }
            return sb.ToString();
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
                    // Init re-assigns the same scalar on each change; this detaches and then
                    // reattaches the handler, keeping a single subscription.
                    _scalarReference.SuperValueChanged -= new EventHandler<SuperValueChangedEventArgs>(_scalarReference_SuperValueChanged);
                }
                _scalarReference = value;
                RaisePropertyChanged("ScalarReference");
                if (value != null)
                {
                    _scalarReference.SuperValueChanged += new EventHandler<SuperValueChangedEventArgs>(_scalarReference_SuperValueChanged);
                    RaisePropertyChanged("Units");
                }
            }
        }
        void _scalarReference_SuperValueChanged(object sender, SuperValueChangedEventArgs e)
        {
            if (ignoreScalarChanges)
                return;
            if (!(sender is Scalar))
                return;
            ignoreScalarChanges = true;

            // Rebuilds the id and text lists from the scalar that raised the event.
            Init(sender as Scalar);
            ignoreScalarChanges = false;
        }


        public IVariableDisplay SelectedScalar
        {
            get
            {
                if (this.ScalarReference != null)
                {
                    IVariablesHandler varHandler = AppVariablesHelper.VariablesHandler;
                    // The scalar's numeric value is truncated to an index into ScalarIds; an index
                    // past the end, or a negative one such as -1 for no selection, gives null.
                    int index = (int)this.ScalarReference.GetNumericValue();
                    if (this.ScalarIds != null && index >= 0 && this.ScalarIds.Count > index)
                    {
                        return varHandler.GetVariable(this.ScalarIds[index]);
                    }
                }
                return null;
            }
        }

        public String SelectedVariableCurrentUnit
        {
            get
            {
                // No selection gives an empty string. Otherwise the units come from the selected
                // variable with the current preferences.
                if (this.SelectedScalar == null)
                    return String.Empty;
                IVariablePreferences varPref = ApplicationHelper.VariablePreferences;
                return this.SelectedScalar.GetCurrentUnits(varPref);
            }
        }

        public override void Dispose()
        {
            // OnScalarValueChanged is detached while ScalarReference is still set. The null
            // assignment after it then detaches the Init handler through the setter.
            base.Dispose();
            this.ScalarReference.SuperValueChanged -= OnScalarValueChanged;
            this.ScalarIds = null;
            this.ScalarStrings = null;
            this.ScalarReference = null;
        }
    }
}
