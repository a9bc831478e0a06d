// Stand-in for the maker's CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral assembly:
// pools of limits by range id and the range check that validates a scalar against them.
using System;
using System.Collections.Generic;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.Variables;

namespace CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral
{
    public class LimitChangedEventArgs : EventArgs
    {
        public LimitChangedEventArgs(Guid limitId)
        {
            LimitId = limitId;
        }

        public Guid LimitId { get; }
    }

    public interface ILimitsPool
    {
        /// <summary>
        /// OnChanged is raised with a LimitChangedEventArgs when a limit changes.
        /// </summary>
        ChangeEvents Events { get; }

        bool TryGetLimit(Guid rangeId, out double min, out double max);
    }

    /// <summary>
    /// Limits (min, max) by range id.
    /// </summary>
    public class LimitsPool : ILimitsPool
    {
        private readonly Dictionary<Guid, Tuple<double, double>> _limits = new Dictionary<Guid, Tuple<double, double>>();

        public ChangeEvents Events { get; } = new ChangeEvents();

        public void SetLimit(Guid rangeId, double min, double max)
        {
            _limits[rangeId] = Tuple.Create(min, max);
            Events.RaiseChanged(this, new[] { new LimitChangedEventArgs(rangeId) });
        }

        public bool TryGetLimit(Guid rangeId, out double min, out double max)
        {
            bool found = _limits.TryGetValue(rangeId, out Tuple<double, double> limit);
            min = found ? limit.Item1 : double.NegativeInfinity;
            max = found ? limit.Item2 : double.PositiveInfinity;
            return found;
        }

        public static string CheckValueInRange(double value, Scalar scalar, IVariableDisplay variable, IVariablePreferences preferences, List<ILimitsPool> limits, string format, out double limit)
        {
            return CheckValueInRange(value, scalar, scalar.RangeId, variable, preferences, limits, format, out limit);
        }

        /// <summary>
        /// Returns "" when the value is within the range of rangeId (or no pool holds that range),
        /// else the message made from format with the min, max and units; limit is the bound
        /// that was crossed.
        /// </summary>
        public static string CheckValueInRange(double value, Scalar scalar, Guid rangeId, IVariableDisplay variable, IVariablePreferences preferences, List<ILimitsPool> limits, string format, out double limit)
        {
            limit = double.NaN;
            if (!TryFindLimit(rangeId, limits, out double min, out double max) || (value >= min && value <= max))
            {
                return "";
            }

            limit = value < min ? min : max;
            return string.Format(format, variable.Format(min, preferences, null), variable.Format(max, preferences, null), variable.GetCurrentUnits(preferences));
        }

        /// <summary>
        /// The scalar's range as "min to max units" in the variable's format, or "" without one.
        /// </summary>
        public static string MakeRangeString(Scalar scalar, IVariableDisplay variable, IVariablePreferences preferences, List<ILimitsPool> limits)
        {
            if (!TryFindLimit(scalar.RangeId, limits, out double min, out double max))
            {
                return "";
            }

            return $"{variable.Format(min, preferences, null)} to {variable.Format(max, preferences, null)} {variable.GetCurrentUnits(preferences)}".TrimEnd();
        }

        private static bool TryFindLimit(Guid rangeId, List<ILimitsPool> limits, out double min, out double max)
        {
            min = double.NegativeInfinity;
            max = double.PositiveInfinity;
            foreach (ILimitsPool pool in limits)
            {
                if (pool.TryGetLimit(rangeId, out min, out max))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
