/*
 * Builds shared setup for procedure view model tests in two stages. The static constructor runs
 * once per process: it registers scalar definitions with ScalarManager2 and records each name's id
 * in a static map. Each instance then installs a variables handler, fills a limits pool, adds
 * seven of the defined scalars to a bucket and wraps that bucket in a procedure inside a
 * ResultsDoc. Id and Scalar look scalars up by the names used in the static constructor.
 */
using System;
using System.Collections.Generic;
using CalroVex.CommonComponents.ApplicationSupport;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.CommonComponents.Variables;
using CalroVex.Utils;
using CalroVex.Utils.MainApp;

namespace CalroVex.VelroLio.Tests
{
    /// <summary>
    /// What a program sets up before it makes a procedure view model: variables, scalar
    /// definitions, a limits pool and a document holding a procedure with a bucket of scalars.
    /// </summary>
    internal class ProcedureFixture
    {
        public static readonly Guid TemperatureVariable = Guid.NewGuid();
        public static readonly Guid FlowVariable = Guid.NewGuid();
        public static readonly Guid GasVariable = Guid.NewGuid();
        public static readonly Guid TemperatureRange = Guid.NewGuid();
        public static readonly Guid FlowRange = Guid.NewGuid();
        public static readonly Guid NarrowRange = Guid.NewGuid();

        /// <summary>
        /// Only the static constructor fills this map, and an unknown name makes Id and Scalar
        /// throw KeyNotFoundException from the indexer.
        /// </summary>
        private static readonly Dictionary<string, Guid> Ids = new Dictionary<string, Guid>();

        static ProcedureFixture()
        {
            Define("Temperature", ValueStorageType.ST_DOUBLE, TemperatureVariable, TemperatureRange, false, 25.0);
            Define("Enabled", ValueStorageType.Bool, Guid.Empty, Guid.Empty, false, false);
            Define("Label", ValueStorageType.String, Guid.Empty, Guid.Empty, false, "first");
            // List definitions take several default values, so Flows starts as 1, 2, 3 and Gases
            // as true, false.
            Define("Flows", ValueStorageType.ST_DOUBLE, FlowVariable, FlowRange, true, 1.0, 2.0, 3.0);
            Define("Gases", ValueStorageType.Bool, Guid.Empty, Guid.Empty, true, true, false);
            Define("GasSelection", ValueStorageType.ST_INT, GasVariable, Guid.Empty, false, 1);
            // Soak is defined and given an id, but it is not added to the bucket below.
            Define("Soak", ValueStorageType.ST_DOUBLE, TemperatureVariable, TemperatureRange, false, 7.0);
            // ExpressMode keeps the library's fixed ScalarIds.ProcedureExpressMode id instead of a
            // new Guid, so it is defined directly rather than through Define.
            Ids["ExpressMode"] = ScalarIds.ProcedureExpressMode;
            ScalarManager2.Instance.Define(new ScalarDefinition("ExpressMode", ScalarIds.ProcedureExpressMode, ValueStorageType.Bool, Guid.Empty, Guid.Empty, false, true));
        }

        public ProcedureFixture()
        {
            // GasVariable is a variable list over the temperature and flow variable ids.
            Variables = TestVariables.Install(
                new Variable(TemperatureVariable, "Temperature", "°C", 2, 4),
                new Variable(FlowVariable, "Flow", "mL/min", 1, 2),
                new VariableList(GasVariable, "Gas", new[] { TemperatureVariable, FlowVariable }));
            // Points the application's preferences at the handler's own preferences object, so
            // that SetUserType changes the one object both statics see.
            ApplicationHelper.VariablePreferences = Variables.VariablePreferences;
            Limits = new LimitsPool();
            Limits.SetLimit(TemperatureRange, 0, 100);
            Limits.SetLimit(FlowRange, 0, 10);
            Limits.SetLimit(NarrowRange, 30, 40);
            Bucket = new ScalarBucket();
            foreach (string name in new[] { "Temperature", "Enabled", "Label", "Flows", "Gases", "GasSelection", "ExpressMode" })
            {
                Bucket.Add(Ids[name]);
            }

            Doc = new ResultsDoc(new Procedure(ProcedureType.Custom, 3, Bucket));
            App.UserLevel = UserLevels.Supervisor;
        }

        public VariablesHandler Variables { get; }
        public LimitsPool Limits { get; }
        public ScalarBucket Bucket { get; }
        public ResultsDoc Doc { get; }
        /// <summary>
        /// Returns a new single-item list on each read, so adding to it leaves the fixture
        /// unchanged.
        /// </summary>
        public List<ILimitsPool> LimitsList => new List<ILimitsPool> { Limits };

        public static Guid Id(string name) => Ids[name];

        public Scalar Scalar(string name) => Bucket.Get(Ids[name]);

        /// <summary>
        /// Casts to VariablePreferences, which is the type TestVariables.Install creates.
        /// </summary>
        public void SetUserType(UserType userType) => ((VariablePreferences)Variables.VariablePreferences).UserType = userType;

        private static void Define(string name, ValueStorageType storageType, Guid variableId, Guid rangeId, bool isList, params object[] values)
        {
            // Each defined name gets a fresh Guid for this process run.
            Ids[name] = Guid.NewGuid();
            ScalarManager2.Instance.Define(new ScalarDefinition(name, Ids[name], storageType, variableId, rangeId, isList, values));
        }
    }
}
