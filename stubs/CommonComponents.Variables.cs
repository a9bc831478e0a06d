// Stand-in for the maker's CalroVex.CommonComponents.Variables and ApplicationSupport assemblies:
// variables that format and parse numbers with their precision and units, the user preferences
// that choose the precision, per-variable overrides and the application-wide handler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CalroVex.CommonComponents.Variables
{
    public enum NumberParseErrorCode
    {
        NoError,
        InvalidInput
    }

    public enum UserType
    {
        Standard,
        Advanced
    }

    public enum NumericalFormat
    {
        Fixed,
        Exponential
    }

    public enum OverrideSetting
    {
        UserType,
        CustomDefault,
        Format,
        Precision
    }

    public class VariablePreferenceEventArgs : EventArgs
    {
    }

    public interface IVariablePreferences
    {
        event EventHandler<VariablePreferenceEventArgs> PreferenceChanged;

        UserType UserType { get; }
    }

    /// <summary>
    /// The user's display preferences; changing one raises PreferenceChanged.
    /// </summary>
    public class VariablePreferences : IVariablePreferences
    {
        private UserType _userType;

        public event EventHandler<VariablePreferenceEventArgs> PreferenceChanged;

        public UserType UserType
        {
            get => _userType;
            set
            {
                _userType = value;
                PreferenceChanged?.Invoke(this, new VariablePreferenceEventArgs());
            }
        }
    }

    /// <summary>
    /// Settings that replace a variable's own display settings.
    /// </summary>
    public class VariableOverride
    {
        private readonly Dictionary<OverrideSetting, object> _settings = new Dictionary<OverrideSetting, object>();

        public void AddSetting(OverrideSetting setting, VariablePreferences preferences, object value)
        {
            _settings[setting] = value;
        }

        internal bool TryGetSetting<T>(OverrideSetting setting, out T value)
        {
            bool found = _settings.TryGetValue(setting, out object stored);
            value = found ? (T)stored : default(T);
            return found;
        }
    }

    /// <summary>
    /// The user's overrides, by variable id.
    /// </summary>
    public class VariableOverrideCollection : Dictionary<Guid, VariableOverride>
    {
    }

    public interface IVariable
    {
    }

    public interface IVariableDisplay : IVariable
    {
        bool IsVariableList { get; }
        double MaxRange { get; }
        bool IsSwitchText { get; }

        string Format(double value, IVariablePreferences preferences, VariableOverrideCollection overrides, bool truncate = false);
        string GetCurrentUnits(IVariablePreferences preferences, VariableOverrideCollection overrides = null);
        string GetCurrentName(IVariablePreferences preferences, string format, VariableOverrideCollection overrides);
        List<Guid> GetVariableIds();
        string[] GetSwitchText();
    }

    public interface IVariableParse
    {
        bool TryParse(string text, IVariablePreferences preferences, VariableOverrideCollection overrides, out double value, out NumberParseErrorCode error);
    }

    public interface IVariableSettings
    {
        int GetPrecision(IVariablePreferences preferences, VariableOverrideCollection overrides);
    }

    /// <summary>
    /// A named quantity with units, shown with its precision: Precision for a standard user,
    /// AdvancedPrecision for an advanced one, unless an override says otherwise.
    /// </summary>
    public class Variable : IVariableDisplay, IVariableParse, IVariableSettings
    {
        public Variable(Guid id, string name, string units, int precision, int advancedPrecision)
        {
            Id = id;
            Name = name;
            Units = units;
            Precision = precision;
            AdvancedPrecision = advancedPrecision;
        }

        public Guid Id { get; }
        public string Name { get; }
        public string Units { get; }
        public int Precision { get; }
        public int AdvancedPrecision { get; }
        public double MaxRange { get; set; } = double.MaxValue;
        public string[] SwitchText { get; set; }

        public virtual bool IsVariableList => false;
        public bool IsSwitchText => SwitchText != null;

        public string Format(double value, IVariablePreferences preferences, VariableOverrideCollection overrides, bool truncate = false)
        {
            return Format(value, preferences, UserOverride(overrides), truncate);
        }

        public string GetCurrentUnits(IVariablePreferences preferences, VariableOverrideCollection overrides = null) => Units;

        public string GetCurrentName(IVariablePreferences preferences, string format, VariableOverrideCollection overrides)
        {
            return string.Format(format, Name);
        }

        public virtual List<Guid> GetVariableIds() => new List<Guid>();

        public string[] GetSwitchText() => SwitchText;

        public int GetPrecision(IVariablePreferences preferences, VariableOverrideCollection overrides)
        {
            return GetPrecision(preferences, UserOverride(overrides));
        }

        public bool TryParse(string text, IVariablePreferences preferences, VariableOverrideCollection overrides, out double value, out NumberParseErrorCode error)
        {
            bool parsed = double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
            error = parsed ? NumberParseErrorCode.NoError : NumberParseErrorCode.InvalidInput;
            return parsed;
        }

        internal string Format(double value, IVariablePreferences preferences, VariableOverride variableOverride, bool truncate)
        {
            int precision = GetPrecision(preferences, variableOverride);
            if (truncate)
            {
                double scale = Math.Pow(10, precision);
                value = Math.Truncate(value * scale) / scale;
            }

            bool exponential = variableOverride != null && variableOverride.TryGetSetting(OverrideSetting.Format, out int format) && format == (int)NumericalFormat.Exponential;
            return value.ToString((exponential ? "E" : "F") + precision.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture);
        }

        private int GetPrecision(IVariablePreferences preferences, VariableOverride variableOverride)
        {
            if (variableOverride != null && (variableOverride.TryGetSetting(OverrideSetting.Precision, out int precision) || variableOverride.TryGetSetting(OverrideSetting.CustomDefault, out precision)))
            {
                return precision;
            }

            UserType userType = preferences?.UserType ?? UserType.Standard;
            if (variableOverride != null && variableOverride.TryGetSetting(OverrideSetting.UserType, out UserType overriddenType))
            {
                userType = overriddenType;
            }

            return userType == UserType.Advanced ? AdvancedPrecision : Precision;
        }

        private VariableOverride UserOverride(VariableOverrideCollection overrides)
        {
            return overrides != null && overrides.TryGetValue(Id, out VariableOverride variableOverride) ? variableOverride : null;
        }
    }

    /// <summary>
    /// A variable whose value picks one of a list of other variables; MaxRange is the list's count.
    /// </summary>
    public class VariableList : Variable
    {
        private readonly List<Guid> _variableIds;

        public VariableList(Guid id, string name, IEnumerable<Guid> variableIds)
            : base(id, name, "", 0, 0)
        {
            _variableIds = variableIds.ToList();
            MaxRange = _variableIds.Count;
        }

        public override bool IsVariableList => true;

        public override List<Guid> GetVariableIds() => new List<Guid>(_variableIds);
    }

    /// <summary>
    /// A variable shown with one override in place of the user's.
    /// </summary>
    public class VariableWithOverride : IDisposable
    {
        private readonly Variable _variable;
        private readonly IVariablePreferences _preferences;
        private readonly VariableOverride _variableOverride;

        /// <summary>
        /// preferences, when given, are used for calls that give none.
        /// </summary>
        public VariableWithOverride(IVariableDisplay variable, IVariablePreferences preferences, VariableOverrideCollection overrides, VariableOverride variableOverride)
        {
            _variable = (Variable)variable;
            _preferences = preferences;
            _variableOverride = variableOverride;
        }

        public string Format(double value, IVariablePreferences preferences, VariableOverrideCollection overrides, bool truncate)
        {
            return _variable.Format(value, preferences ?? _preferences, _variableOverride, truncate);
        }

        public void Dispose()
        {
        }
    }

    public interface IVariablesHandler
    {
        IVariablePreferences VariablePreferences { get; }
        VariableOverrideCollection UserOverrides { get; }

        /// <summary>
        /// The variable with that id, or null when there is none.
        /// </summary>
        IVariableDisplay GetVariable(Guid id);
    }

    /// <summary>
    /// The application's variables, preferences and overrides.
    /// </summary>
    public class VariablesHandler : IVariablesHandler
    {
        private readonly Dictionary<Guid, IVariableDisplay> _variables = new Dictionary<Guid, IVariableDisplay>();

        public VariablesHandler(IVariablePreferences preferences)
        {
            VariablePreferences = preferences;
        }

        public IVariablePreferences VariablePreferences { get; }
        public VariableOverrideCollection UserOverrides { get; } = new VariableOverrideCollection();

        public void Add(Variable variable)
        {
            _variables[variable.Id] = variable;
        }

        public IVariableDisplay GetVariable(Guid id)
        {
            return _variables.TryGetValue(id, out IVariableDisplay variable) ? variable : null;
        }
    }

    /// <summary>
    /// The handler the application set up.
    /// </summary>
    public static class AppVariablesHelper
    {
        public static IVariablesHandler VariablesHandler { get; set; }
    }
}

namespace CalroVex.CommonComponents.ApplicationSupport
{
    using CalroVex.CommonComponents.Variables;

    public static class ApplicationHelper
    {
        public static IVariablePreferences VariablePreferences { get; set; }
    }
}
