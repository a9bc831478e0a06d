/*
 * Wraps a numeric Scalar as a bindable, validated value held as a double plus a truncated int
 * copy, shown as text formatted by the variable registered under the scalar's id and checked
 * against limit pools. Text written to Value is parsed by that variable and, like ValueAsInt,
 * flows into DoubleValue, which validates and pushes the number to the scalar; the scalar's
 * SuperValueChanged event flows back into the fields without a write. Pool changes to the scalar's
 * range trigger revalidation on a background task, and errors always go under the key "Value".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.CommonComponents.Variables;
using CalroVex.VelroLio.Properties;
using CalroVex.VelroLio.SupportClasses.Validators;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
 public class ValidatableScalarProperty : ValidatableVariableProperty, IValidatableScalarProperty
 {
  #region Private Fields

  /// <summary>
  /// Checked under lockObject by the scalar handler, which stops once Dispose has set it.
  /// </summary>
  private bool isDisposed;

  private Scalar _scalarReference;
  /// <summary>
  /// Truncated copy of _value, so 3.9 gives 3 and -3.9 gives -3.
  /// </summary>
  private int _valueAsInt;

  /// <summary>
  /// Null turns range validation off.
  /// </summary>
  private List<ILimitsPool> _limits;
  /// <summary>
  /// Guid.Empty means the scalar's own range; any other id is handed to LimitsPool as the range to
  /// check.
  /// </summary>
  private Guid _overridenRangeId;

  #endregion


  #region Construction and Initialization
  /// <summary>
  /// Shared with Dispose so the scalar handler never runs during disposal.
  /// </summary>
  private object lockObject = new object();
  /// <summary>
  /// Limits is set before the value is read, so its ReValidate runs first.
  /// </summary>
  public ValidatableScalarProperty(Scalar scalar, List<ILimitsPool> limits, bool truncate = false, int precision = -1) : base(0.0, 0.0, 0.0, scalar.VariableId, truncate, precision)
  {
   ScalarReference = scalar;
   Limits = limits;

   DoubleValue = GetScalarDoubleValue(ScalarReference);

   _lastInput = Value;
   _overridenRangeId = Guid.Empty;
  }
  /// <summary>
  /// Limits stays null here, so ValidateProperty clears errors and the bounds serve only
  /// ValidRangeText.
  /// </summary>
  public ValidatableScalarProperty(Scalar scalar, double min, double max, int precision = -1) : base(0.0, 0.0, 0.0, scalar.VariableId, false, precision)
  {
   ScalarReference = scalar;
   MinValue = min;
   MaxValue = max;

   DoubleValue = GetScalarDoubleValue(ScalarReference);
   RaisePropertyChanged("Value");   //causes the value to be updated to the var for display.

   _lastInput = Value;
   _overridenRangeId = Guid.Empty;
  }
  public ValidatableScalarProperty(Scalar scalar, List<ILimitsPool> limits) : base(0.0, 0.0, 0.0, scalar.VariableId, false, -1)
  {
   ScalarReference = scalar;
   IVariableDisplay variable = VariablesHandler.GetVariable(VariableGuid);
   // Example: MaxRange 3 and a scalar holding 5 reset the shared scalar itself to 0 before its
   // value is read.
   if (variable.IsVariableList && (int)variable.MaxRange < scalar.GetInt())
   {
    //This is a special case.  It will pass a value or the list count as the item because it's valid, however it should come from a variable of type list
    // and the MaxRange == number of list items.
    ScalarReference.SetValue(0);
   }
   Limits = limits;

   DoubleValue = GetScalarDoubleValue(ScalarReference);
   RaisePropertyChanged("Value");   //causes the value to be updated to the var for display.
   _lastInput = Value;
   _overridenRangeId = Guid.Empty;
  }

  public override string ToString()
  {
   if (_scalarReference != null)
    return _scalarReference.ToString();
   return base.ToString();
  }

  #endregion

  #region Public Properties

  public override string ValidRangeText
  {
   get
   {
    // Used only when the scalar has no range and both bounds are finite; bounds 0 and 1500 give
    // "0.000", the Resources.to text and "1,500.000" in an en-US culture.
    if (!ScalarReference.HasRange && !(double.IsNaN(_minValue) || double.IsInfinity(_minValue) || double.IsNaN(_maxValue) || double.IsInfinity(_maxValue)))
    //just straight up display the min and max given.
    {
     return string.Format("{0} {1} {2}", MinValue.ToString("N3"), Resources.to, MaxValue.ToString("N3"));
    }

    // check that Limits isn't null, if it is, return empty string
    if (Limits == null)
    {
     return "";
    }

    //build the range text string
    IVariableDisplay variable = VariablesHandler.GetVariable(VariableGuid);
    string rangeText = "";
    // Any failure while building the text leaves it empty.
    try
    {
     rangeText = LimitsPool.MakeRangeString(ScalarReference, variable, VariablesHandler.VariablePreferences, Limits);
    }
    catch (Exception)
    {
    }

    // return the range text string
    return rangeText;
   }
  }
  public override string Value
  {
   get
   {
    if (FormatValue == false)
    { return base.Value; }

    if (VariablesHandler != null)
    {
     IVariableDisplay variable = VariablesHandler.GetVariable(VariableGuid);

     if (variable == null)
     {
      return base.Value;
     }
     // Precision -1 leaves the format to the variable, the preferences and the user overrides.
     if (Precision == -1)
     {
      return variable.Format(_value, VariablesHandler.VariablePreferences, VariablesHandler.UserOverrides, true);
     }
     // Other precisions force exponential notation with that many digits through a temporary
     // override wrapper.
     VariableOverride varOverride = new VariableOverride();
     varOverride.AddSetting(OverrideSetting.Format, new VariablePreferences(), (int)NumericalFormat.Exponential);
     varOverride.AddSetting(OverrideSetting.Precision, new VariablePreferences(), Precision);
     using (var variableWithOverride = new VariableWithOverride(variable, null, null, varOverride))
     {
      return variableWithOverride.Format(_value, VariablesHandler.VariablePreferences, VariablesHandler.UserOverrides, Truncate);
     }

    }
    // With no handler, fixed-point format is used and precision is clamped to at least 0, so -1
    // gives "f0"; below -1 the value is first rounded to tens, hundreds and so on.
    var precision = Math.Max(Precision, 0);
    var approx = _value;
    if (Precision < -1)
    {
     approx = TruncateToPrecision(_value, Precision);
    }
    // Precision 2 and a value of 3.14159 give "f2" and "3.14" where the decimal separator is a
    // point.
    var format = "f" + precision.ToString(CultureInfo.InvariantCulture);
    return approx.ToString(format, CultureInfo.CurrentCulture);
   }
   set
   {
    // Recorded before parsing, so it is kept even when parsing fails.
    _lastInput = value;
    if (Limits == null)
    {
     base.Value = value;
    }
    else
    {
     IVariable variable = Variable;
     if (variable == null)
     {
      ErrorsContainer.SetErrors("Value", new List<string>() { "Variable is null" });
      return;
     }
     double result = 0;
     NumberParseErrorCode error = NumberParseErrorCode.NoError;
     // Unparsable text records an error and returns, leaving DoubleValue and the scalar untouched.
     if (!(Variable as IVariableParse).TryParse(value, VariablesHandler.VariablePreferences, null, out result, out error))
     {
      ErrorsContainer.SetErrors("Value", new List<string>() { "Invalid value" });
      return;
     }
     DoubleValue = result;
     // An unchanged value skips validation in DoubleValue, which would leave a parse error standing.
     ValidateProperty("Value");
    }

    // Either path reaches a numeric, non-list scalar here only when no error is recorded.
    if (ScalarReference.IsNumeric && !ScalarReference.IsList && !HasErrors)
    {
     this.ScalarReference.SetNumericValue(DoubleValue);
    }
   }
  }

  public override double DoubleValue
  {
   get { return _value; }
   set
   {
    // Setting the current number again skips validation, notifications and the scalar write.
    if (_value.Equals(value))
    {
     return;
    }
    _value = value;
    _valueAsInt = (Int32)value;
    // ValidateProperty ignores the name, so this runs the full range check.
    ValidateProperty("");

    RaisePropertyChanged("DoubleValue");
    RaisePropertyChanged("Value");
    RaisePropertyChanged("ValueAsInt");


    //added so we can update the scalars value without worrying about handling the variable conversion in the VM
    if (ScalarReference.IsNumeric && !ScalarReference.IsList)
    {
     // If the scalar reports the same number back, the handler below sees no difference and stops.
     this.ScalarReference.SetNumericValue(_value);
    }
   }
  }

  /// <summary>
  /// Each property carrying a ValidationAttribute reruns the same Value check; with none, the
  /// current error state is returned.
  /// </summary>
  public override bool ValidateProperties()
  {
   // if Limits is null, return true
   if (Limits == null)
   {
    this.ErrorsContainer.SetErrors("Value", new List<string>());
    return true;
   }

   // for every property found with a validation attribute, fire the ValidateProperty method.
   foreach (System.Reflection.PropertyInfo prop in this.GetType().GetRuntimeProperties().Where(c => c.GetCustomAttributes(typeof(ValidationAttribute)).Any()))
   {
    this.ValidateProperty(prop.Name);
   }

   // return true if the property container has no errors, false if it does
   return !this.ErrorsContainer.HasErrors;
  }

  /// <summary>
  /// Order matters: no limits or no handler clears errors and passes, a missing variable fails, and
  /// only then do the pools decide; the argument is unused.
  /// </summary>
  public override bool ValidateProperty(string propertyName)
  {
   #region Variable checks

   if (Limits == null)
   {
    this.ErrorsContainer.SetErrors("Value", new List<string>());
    return true;
   }

   if (VariablesHandler == null)
   {
    Trace.WriteLine("Variables handler is null in validatablescalarproperty validate");
    this.ErrorsContainer.SetErrors("Value", new List<string>());
    return true;
   }
   if (Variable == null)
   {
    this.ErrorsContainer.SetErrors("Value", new List<string>() { "Variable is null" });
    return false;
   }
   #endregion

   #region LimitsPool Checks
   
   // create placeholder for out db limit
   double outDbLimit;
   string errorString;

   if (OverridenRangeId == Guid.Empty)
   {
    errorString = LimitsPool.CheckValueInRange(DoubleValue, ScalarReference, Variable, VariablesHandler.VariablePreferences, Limits, CommonStrings.ScalarFormHelperEnterValueInRange, out outDbLimit);
   }
   else
   {
    // the following returns "" if it is valid
    errorString = LimitsPool.CheckValueInRange(this.DoubleValue, this.ScalarReference, OverridenRangeId, Variable, VariablesHandler.VariablePreferences, Limits, CommonStrings.ScalarFormHelperEnterValueInRange, out outDbLimit);
   }

   // if valid, set no errors and return 
   if (string.IsNullOrEmpty(errorString))
   {
    this.ErrorsContainer.SetErrors("Value", new List<string>());
    return true;
   }
   else
   {
    // if invalid, set errors and return
    this.ErrorsContainer.SetErrors("Value", new List<string>() { errorString });
    return false;
   }
   #endregion
  }
  /// <summary>
  /// Unhooks the old scalar before hooking the new one, so only one scalar feeds this object.
  /// </summary>
  public Scalar ScalarReference
  {

   get { return _scalarReference; }
   private set
   {
    if (_scalarReference != null)
    {
     _scalarReference.SuperValueChanged -= _scalarReference_SuperValueChanged;
    }

    _scalarReference = value;
    RaisePropertyChanged();

    if (value != null)
     _scalarReference.SuperValueChanged += _scalarReference_SuperValueChanged;
   }
  }
  /// <summary>
  /// Compares the truncated copy, so with DoubleValue 3.7 setting 3 changes nothing; other values
  /// go through DoubleValue and reach the scalar.
  /// </summary>
  public int ValueAsInt
  {
   get { return _valueAsInt; }
   set
   {
    if (_valueAsInt.Equals(value))
    {
     return;
    }

    DoubleValue = value;
   }
  }
  public string[] SwtichText
  {
   get
   {
    if (Variable.IsSwitchText)
    {
     return Variable.GetSwitchText();
    }

    return new string[0];
   }
  }
  /// <summary>
  /// Moves the OnChanged subscriptions from the old pools to the new ones, then revalidates and
  /// refreshes ValidRangeText.
  /// </summary>
  public List<ILimitsPool> Limits
  {
   get => _limits;
   private set
   {
    if (_limits != null)
    {
     foreach (ILimitsPool limitsPool in _limits)
     {
      limitsPool.Events.OnChanged -= limitsPool_Changed;
     }
    }
    _limits = value;
    if (_limits != null)
    {
     foreach (ILimitsPool limitsPool in _limits)
     {
      limitsPool.Events.OnChanged += limitsPool_Changed;
     }
    }


    ReValidate();
    RaisePropertyChanged("ValidRangeText");
   }
  }
  /// <summary>
  /// Only a real change revalidates; setting Guid.Empty returns to the scalar's own range.
  /// </summary>
  public Guid OverridenRangeId
  {
   get => _overridenRangeId;
   set
   {
    if (value != _overridenRangeId)
    {
     _overridenRangeId = value;
     ReValidate();
     RaisePropertyChanged("ValidRangeText");
    }
   }
  }

  #endregion

  #region Event Handlers

  /// <summary>
  /// Runs on a thread-pool task, off the raising thread. Entries match on the scalar's RangeId, not
  /// OverridenRangeId, and each matching entry revalidates again.
  /// </summary>
  private void limitsPool_Changed(object sender, MultipleEventArgs e)
  {
   Task.Factory.StartNew(() =>
   {
    for (int i = 0; i < e.Count; i++)
    {
     if (e[i] is LimitChangedEventArgs eventArgs)
     {
      if (eventArgs.LimitId == ScalarReference.RangeId)
      {
       ReValidate();
       RaisePropertyChanged("ValidRangeText");
      }
     }
    }
   });
  }
  /// <summary>
  /// Writes the fields directly rather than through DoubleValue, so nothing is written back to the
  /// scalar; list and non-numeric scalars are ignored.
  /// </summary>
  private void _scalarReference_SuperValueChanged(object sender, SuperValueChangedEventArgs e)
  {
   lock (lockObject)
   {
    if (isDisposed)
    {
     return;
    }

    if (!(sender is Scalar))
     return;

    Scalar scalar = sender as Scalar;
    if (scalar.IsList)
     return;

    if (scalar.IsNumeric)
    {
     double dblVal = scalar.GetNumericValue();
     if (DoubleValue != dblVal)
     {
      _value = dblVal;
      _valueAsInt = (Int32)dblVal;
      RaisePropertyChanged("Value");
      RaisePropertyChanged("DoubleValue");
      RaisePropertyChanged("ValueAsInt");
      this.ValidateProperty(null);
      _lastInput = Value;
     }
    }
   }
  }

  #endregion

  #region Helper Methods

  /// <summary>
  /// 64-bit values past 2^53 may round, so 2^53 + 1 becomes 2^53.
  /// </summary>
  private double GetScalarDoubleValue(Scalar scalar)
  {
   switch (scalar.StorageType)
   {
    case ValueStorageType.ST_LONG:
     return scalar.GetLong();

    case ValueStorageType.ST_FLOAT:
     return scalar.GetFloat();

    case ValueStorageType.ST_DOUBLE:
     // A failed double read falls through to 0, as does an unlisted storage type.
     try
     {
      return scalar.GetDouble();
     }
     catch (Exception ex)
     {
     }
     break;

    case ValueStorageType.ST_INT:
     return scalar.GetInt();

    case ValueStorageType.ST_SHORT:
     return scalar.GetShort();

    case ValueStorageType.ST_USHORT:
     return scalar.GetUShort();

    case ValueStorageType.ST_UINT:
     return scalar.GetUInt();

    case ValueStorageType.ST_ULONG:
     return scalar.GetULong();
   }

   return 0;
  }

  #endregion

  #region CloneableCode

  /// <summary>
  /// The clone shares the scalar and the Limits list, so both objects subscribe to the same
  /// sources.
  /// </summary>
  public override object Clone()
  {

   ValidatableScalarProperty clone = new ValidatableScalarProperty(ScalarReference, Limits, Truncate, Precision);
   clone.CopyFrom(this);
   return clone;
  }

  /// <summary>
  /// Relies on CheckParameter for a null or mistyped source; setting ScalarReference moves the
  /// change subscription.
  /// </summary>
  public override void CopyFrom(object o)
  {
   base.CopyFrom(o);

   CheckParameter.ForNull(o);
   ValidatableScalarProperty sourceProperty = o as ValidatableScalarProperty;
   CheckParameter.ForAsFailure(sourceProperty);

   ScalarReference = sourceProperty.ScalarReference;

  }

  #endregion

  public override void Dispose()
  {
   lock (lockObject)
   {
    // Runs under the lock so no value-change handler runs while the object is being disposed; the
    // limit pools are unhooked too, so they no longer revalidate it.
    base.Dispose();
    if (_scalarReference != null)
    {
     _scalarReference.SuperValueChanged -= _scalarReference_SuperValueChanged;
    }
    if (_limits != null)
    {
     foreach (ILimitsPool limitsPool in _limits)
     {
      limitsPool.Events.OnChanged -= limitsPool_Changed;
     }
    }
    // Set last, still under the lock, so a handler waiting on it returns without touching the
    // disposed object.
    isDisposed = true;
   }
  }
 }
}
