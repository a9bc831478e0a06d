// Stand-in for the maker's CalroVex.CommonComponents.General assembly: scalars and their
// definitions, a procedure's scalar bucket, change event arguments, parameter checks and the
// signal interfaces. Only the members that VelroLio calls, doing the real work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace CalroVex.CommonComponents.General
{
    /// <summary>
    /// An object that can copy the state of another object of its kind into itself.
    /// </summary>
    public interface IDeepCopyableFrom
    {
        void CopyFrom(object o);
    }

    /// <summary>
    /// Argument checks that throw on failure.
    /// </summary>
    public static class CheckParameter
    {
        public static void ForNull(object o, string message = null)
        {
            if (o == null)
            {
                throw new ArgumentNullException(nameof(o), message ?? "Parameter is null.");
            }
        }

        /// <summary>
        /// Throws when the result of an 'as' cast is null.
        /// </summary>
        public static void ForAsFailure(object castResult, string message = null)
        {
            if (castResult == null)
            {
                throw new InvalidCastException(message ?? "Parameter is not of the expected type.");
            }
        }
    }

    /// <summary>
    /// The kind of value a scalar stores. The short names are aliases of the ST_ names.
    /// </summary>
    public enum ValueStorageType
    {
        ST_LONG,
        ST_FLOAT,
        ST_DOUBLE,
        ST_INT,
        ST_SHORT,
        ST_USHORT,
        ST_UINT,
        ST_ULONG,
        ST_BOOL,
        ST_STRING,
        Int = ST_INT,
        UInt = ST_UINT,
        Bool = ST_BOOL,
        Boolean = ST_BOOL,
        String = ST_STRING
    }

    public class SuperValueChangedEventArgs : EventArgs
    {
    }

    public class SuperValueArrayAugmentedEventArgs : EventArgs
    {
    }

    public class SuperValueArrayDiminishedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// One value, or a list of values, of one storage type.
    /// </summary>
    public class SuperValue
    {
        private readonly List<object> _values = new List<object>();

        public SuperValue(ValueStorageType storageType, bool isList, IEnumerable<object> values)
        {
            StorageType = storageType;
            IsList = isList;
            _values.AddRange(values.Select(ToStorage));
        }

        public event EventHandler<SuperValueChangedEventArgs> SuperValueChanged;
        public event EventHandler<SuperValueArrayAugmentedEventArgs> SuperValueArrayAugmented;
        public event EventHandler<SuperValueArrayDiminishedEventArgs> SuperValueArrayDiminished;

        public ValueStorageType StorageType { get; }
        public bool IsList { get; }
        public bool IsNumeric => StorageType != ValueStorageType.ST_BOOL && StorageType != ValueStorageType.ST_STRING;
        public int Count => _values.Count;

        public string GetString() => GetString(0);
        public string GetString(int index) => Convert.ToString(_values[index], CultureInfo.InvariantCulture);
        public bool GetBool() => GetBool(0);
        public bool GetBool(int index) => Convert.ToBoolean(_values[index], CultureInfo.InvariantCulture);
        public int GetInt() => Convert.ToInt32(_values[0], CultureInfo.InvariantCulture);
        public uint GetUInt() => Convert.ToUInt32(_values[0], CultureInfo.InvariantCulture);
        public short GetShort() => Convert.ToInt16(_values[0], CultureInfo.InvariantCulture);
        public ushort GetUShort() => Convert.ToUInt16(_values[0], CultureInfo.InvariantCulture);
        public long GetLong() => Convert.ToInt64(_values[0], CultureInfo.InvariantCulture);
        public ulong GetULong() => Convert.ToUInt64(_values[0], CultureInfo.InvariantCulture);
        public float GetFloat() => Convert.ToSingle(_values[0], CultureInfo.InvariantCulture);
        public double GetDouble() => GetDouble(0);
        public double GetDouble(int index) => Convert.ToDouble(_values[index], CultureInfo.InvariantCulture);
        public double GetNumericValue() => GetDouble(0);

        public void SetValue(int value) => Set(0, value);
        public void SetValue(bool value) => Set(0, value);
        public void SetValue(string value) => Set(0, value);
        public void SetValue(int index, double value) => Set(index, value);
        public void SetValue(int index, bool value) => Set(index, value);
        public void SetValue(int index, int value) => Set(index, value);
        public void SetNumericValue(double value) => Set(0, value);

        public void Add(double value) => Append(value);
        public void Add(bool value) => Append(value);

        public void RemoveAt(int index)
        {
            _values.RemoveAt(index);
            SuperValueArrayDiminished?.Invoke(this, new SuperValueArrayDiminishedEventArgs());
            OnChanged(new ScalarArrayDiminishedEventArgs());
        }

        public void Clear()
        {
            _values.Clear();
            SuperValueArrayDiminished?.Invoke(this, new SuperValueArrayDiminishedEventArgs());
            OnChanged(new ScalarArrayDiminishedEventArgs());
        }

        public override string ToString() => string.Join(", ", _values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));

        /// <summary>
        /// Called after the value's own subscribers have been told of a change.
        /// </summary>
        protected virtual void OnChanged(EventArgs change)
        {
        }

        private void Set(int index, object value)
        {
            object stored = ToStorage(value);
            if (Equals(_values[index], stored))
            {
                return;
            }

            _values[index] = stored;
            SuperValueChanged?.Invoke(this, new SuperValueChangedEventArgs());
            OnChanged(new SuperValueChangedEventArgs());
        }

        private void Append(object value)
        {
            _values.Add(ToStorage(value));
            SuperValueArrayAugmented?.Invoke(this, new SuperValueArrayAugmentedEventArgs());
            OnChanged(new ScalarArrayAugmentedEventArgs());
        }

        private object ToStorage(object value)
        {
            switch (StorageType)
            {
                case ValueStorageType.ST_LONG: return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_FLOAT: return Convert.ToSingle(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_INT: return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_SHORT: return Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_USHORT: return Convert.ToUInt16(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_UINT: return Convert.ToUInt32(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_ULONG: return Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_BOOL: return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case ValueStorageType.ST_STRING: return Convert.ToString(value, CultureInfo.InvariantCulture);
                default: return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// What a scalar is: its name, id, storage, variable, range and starting values.
    /// </summary>
    public class ScalarDefinition
    {
        public ScalarDefinition(string name, Guid id, ValueStorageType storageType, Guid variableId, Guid rangeId, bool isList, params object[] startingValues)
        {
            Name = name;
            Id = id;
            StorageType = storageType;
            VariableId = variableId;
            RangeId = rangeId;
            IsList = isList;
            StartingValues = startingValues;
        }

        public string Name { get; }
        public Guid Id { get; }
        public ValueStorageType StorageType { get; }
        public Guid VariableId { get; }
        public Guid RangeId { get; }
        public bool IsList { get; }
        public object[] StartingValues { get; }
    }

    /// <summary>
    /// A procedure value made from its definition.
    /// </summary>
    public class Scalar : SuperValue
    {
        private readonly ScalarDefinition _definition;

        public Scalar(ScalarDefinition definition)
            : base(definition.StorageType, definition.IsList, definition.StartingValues)
        {
            _definition = definition;
        }

        public Guid Id => _definition.Id;
        public Guid VariableId => _definition.VariableId;
        public bool HasVariable => VariableId != Guid.Empty;
        public Guid RangeId => _definition.RangeId;
        public bool HasRange => RangeId != Guid.Empty;
        public string DisplayableName => _definition.Name;

        internal ScalarBucket Bucket { get; set; }

        public override string ToString() => $"{DisplayableName}: {base.ToString()}";

        protected override void OnChanged(EventArgs change)
        {
            Bucket?.OnScalarChanged(change);
        }
    }

    /// <summary>
    /// The scalar definitions known to the application, by id and by name.
    /// </summary>
    public class ScalarManager2
    {
        private readonly Dictionary<Guid, ScalarDefinition> _definitions = new Dictionary<Guid, ScalarDefinition>();

        public static ScalarManager2 Instance { get; } = new ScalarManager2();

        public void Define(ScalarDefinition definition)
        {
            _definitions[definition.Id] = definition;
        }

        /// <summary>
        /// The id of the definition of that name, or Guid.Empty when there is none.
        /// </summary>
        public Guid Lookup(string constantName)
        {
            return _definitions.Values.FirstOrDefault(d => d.Name == constantName)?.Id ?? Guid.Empty;
        }

        internal Scalar Create(Guid id)
        {
            if (!_definitions.TryGetValue(id, out ScalarDefinition definition))
            {
                throw new ArgumentException($"No scalar is defined with id {id}.", nameof(id));
            }

            return new Scalar(definition);
        }
    }

    public class ScalarArrayAugmentedEventArgs : EventArgs
    {
    }

    public class ScalarArrayDiminishedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Several changes reported together.
    /// </summary>
    public class MultipleEventArgs : EventArgs
    {
        private readonly List<EventArgs> _changes;

        public MultipleEventArgs(IEnumerable<EventArgs> changes)
        {
            _changes = changes.ToList();
        }

        public int Count => _changes.Count;

        public EventArgs this[int index] => _changes[index];
    }

    /// <summary>
    /// A single change reported as it happens, outside a transaction.
    /// </summary>
    public class SingleEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Change notices of a bucket, a document or a limits pool.
    /// </summary>
    public class ChangeEvents
    {
        public event EventHandler<MultipleEventArgs> OnChanged;
        public event EventHandler<SingleEventArgs> OnChangedUntransacted;

        internal void RaiseChanged(object sender, IEnumerable<EventArgs> changes)
        {
            OnChanged?.Invoke(sender, new MultipleEventArgs(changes));
        }

        internal void RaiseChangedUntransacted(object sender)
        {
            OnChangedUntransacted?.Invoke(sender, new SingleEventArgs());
        }
    }

    /// <summary>
    /// A procedure's scalars. Each change of a scalar in it is reported at once through
    /// OnChangedUntransacted and kept for OnChanged, which reports them together on Commit.
    /// </summary>
    public class ScalarBucket : IEnumerable<Scalar>
    {
        private readonly List<Scalar> _scalars = new List<Scalar>();
        private readonly List<EventArgs> _pendingChanges = new List<EventArgs>();

        public ChangeEvents Events { get; } = new ChangeEvents();

        public bool Contains(Guid id) => _scalars.Any(s => s.Id == id);

        public bool ContainsScalar(Guid id) => Contains(id);

        /// <summary>
        /// Makes the scalar from its definition in ScalarManager2 and adds it.
        /// </summary>
        public void Add(Guid id)
        {
            Scalar scalar = ScalarManager2.Instance.Create(id);
            scalar.Bucket = this;
            _scalars.Add(scalar);
        }

        public Scalar Get(Guid id) => _scalars.FirstOrDefault(s => s.Id == id);

        public Scalar GetScalar(Guid id) => Get(id);

        /// <summary>
        /// Ends the current transaction: reports the changes kept since the last commit.
        /// </summary>
        public void Commit()
        {
            if (_pendingChanges.Count == 0)
            {
                return;
            }

            var changes = _pendingChanges.ToList();
            _pendingChanges.Clear();
            Events.RaiseChanged(this, changes);
        }

        public IEnumerator<Scalar> GetEnumerator() => _scalars.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void OnScalarChanged(EventArgs change)
        {
            _pendingChanges.Add(change);
            Events.RaiseChangedUntransacted(this);
        }
    }

    /// <summary>
    /// A signal shown in a signals view.
    /// </summary>
    public interface ISignal
    {
    }

    public interface ISignalViewModel
    {
        ObservableCollection<ISignal> Signals { get; }
    }

    /// <summary>
    /// Ids of the common variables, looked up by field name.
    /// </summary>
    public static class VariableConstants
    {
        public static readonly Guid Temperature = new Guid("6f1f3c2a-2d4e-4c55-9a51-3b1d2f0c7a01");
    }
}
