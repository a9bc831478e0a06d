using System;
using System.Collections.Generic;
using System.ComponentModel;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.CommonComponents.Variables;
using CalroVex.VelroLio.SupportClasses.Validators;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    /// <summary>
    /// This is a set of those list property items which can be wrapped in a list
    /// form-factor that facilitates Guardian run-time validation.
    /// </summary>
    public interface IScalarProperty
    {
        #region Properties

        /// <summary>
        /// This reference points to the Scalar we're (feebly) wrapping...
        /// </summary>
        Scalar ScalarReference { get; }
        #endregion
    }
    /// <summary>
    /// Generic scalar string property.
    /// NOTE : This is owned by the IBaseProcedureViewModel!!!!  If Disposing, make
    /// sure to pass Dispose().
    /// </summary>
    public interface IScalarStringProperty : IDisposable, INotifyPropertyChanged, IScalarProperty
    {
        /// <summary>
        /// Controls the actual value string.
        /// </summary>
        string Value { get; set; }
    }

    /// <summary>
    /// Double list property.
    /// </summary>
    public interface IScalarDoubleListProperty : IDisposable, INotifyPropertyChanged, IScalarProperty
    {
        /// <summary>
        /// List of validatable scalar properties.
        /// </summary>
        List<IValidatableScalarProperty> DoubleValues { get; }

        /// <summary>
        /// Limits for this scalar.
        /// </summary>
        List<ILimitsPool> Limits { get; }

        /// <summary>
        /// Add a new item
        /// </summary>
        System.Windows.Input.ICommand Add { get; }
        /// <summary>
        /// Remove last double
        /// </summary>
        System.Windows.Input.ICommand RemoveLastDouble { get; }
        /// <summary>
        /// Reset the list, removing all items and reverting back to the default (from XML)
        /// </summary>
        System.Windows.Input.ICommand ResetList { get; }
        /// <summary>
        /// Reset all items in the list back to the default without modifying the length of the list;
        /// </summary>
        System.Windows.Input.ICommand ResetListValues { get; }
        /// <summary>
        /// Retrieve the List Scalar's current units.
        /// </summary>
        string Units { get; }
    }

    /// <summary>
    /// Boolean List Items.
    /// </summary>
    public interface IScalarBooleanListProperty : IDisposable, INotifyPropertyChanged, IScalarProperty
    {
        /// <summary>
        /// List of booleans.
        /// </summary>
        List<IScalarBooleanProperty> BoolValues { get; }

        /// <summary>
        /// Add a new item
        /// </summary>
        System.Windows.Input.ICommand Add { get; }
        /// <summary>
        /// Remove last bool
        /// </summary>
        System.Windows.Input.ICommand RemoveLastBool { get; }
        /// <summary>
        /// Reset the list, removing all items and reverting back to the default (from XML)
        /// </summary>
        System.Windows.Input.ICommand ResetList { get; }
        /// <summary>
        /// Reset all items in the list back to the default without modifying the length of the list;
        /// </summary>
        System.Windows.Input.ICommand ResetListValues { get; }
    }

    /// <summary>
    /// Scalar List property
    /// </summary>
    public interface IScalarScalarListProperty : IDisposable, INotifyPropertyChanged, IScalarProperty
    {
        /// <summary>
        /// List of scalar Ids.
        /// </summary>
        List<Guid> ScalarIds { get; }

        /// <summary>
        /// List of scalar strings.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<string> ScalarStrings { get; }

        /// <summary>
        /// Selected variable current unit.
        /// </summary>
        string SelectedVariableCurrentUnit { get; }

        /// <summary>
        /// Selected scalar in the hardware.
        /// </summary>
        IVariableDisplay SelectedScalar { get; }
    }

    /// <summary>
    /// Boolean
    /// </summary>
    public interface IScalarBooleanProperty : IDisposable, INotifyPropertyChanged, IScalarProperty
    {
        /// <summary>
        /// Boolean value.
        /// </summary>
        bool Value { get; set; }
    }
}
