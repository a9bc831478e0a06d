// A short example of VelroLio in use, with the stand-ins of stubs/ in place of what a program
// provides: variables, scalar definitions, a limits pool and a document holding a procedure.
using System;
using System.Collections.Generic;
using System.Linq;
using CalroVex.CommonComponents.ApplicationSupport;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.CommonComponents.Variables;
using CalroVex.VelroLio.Controls.BatchProcessing;
using CalroVex.VelroLio.SupportClasses.ScalarWrappers;
using CalroVex.VelroLio.SupportClasses.ViewModels;

namespace CalroVex.VelroLio.Example
{
    internal static class Program
    {
        /// <summary>
        /// The first argument, when given, is the analysis template path checked at the end; any
        /// further arguments are not read.
        /// </summary>
        private static void Main(string[] args)
        {
            // The two range ids name no variable; they only link each scalar definition to its
            // limits in the pool below.
            Guid temperature = Guid.NewGuid(), flow = Guid.NewGuid(), temperatureRange = Guid.NewGuid(), flowRange = Guid.NewGuid();
            var variables = new VariablesHandler(new VariablePreferences());
            variables.Add(new Variable(temperature, "Temperature", "°C", 2, 4));
            variables.Add(new Variable(flow, "Gas flow", "mL/min", 1, 2));
            AppVariablesHelper.VariablesHandler = variables;
            ApplicationHelper.VariablePreferences = variables.VariablePreferences;

            var isothermId = Guid.NewGuid();
            var flowsId = Guid.NewGuid();
            // IsothermTemperature is a single double that starts at 25.0, while GasFlows is a list
            // (isList true) that starts as 50.0, 25.0.
            ScalarManager2.Instance.Define(new ScalarDefinition("IsothermTemperature", isothermId, ValueStorageType.ST_DOUBLE, temperature, temperatureRange, false, 25.0));
            ScalarManager2.Instance.Define(new ScalarDefinition("GasFlows", flowsId, ValueStorageType.ST_DOUBLE, flow, flowRange, true, 50.0, 25.0));
            var limits = new LimitsPool();
            // Temperatures are bounded to -90 to 600 and flows to 0 to 100, keyed by the range ids
            // given in the definitions above.
            limits.SetLimit(temperatureRange, -90, 600);
            limits.SetLimit(flowRange, 0, 100);
            var bucket = new ScalarBucket();
            // ScalarBucket.Add builds each scalar through ScalarManager2.Instance.Create, which
            // throws ArgumentException for an unknown id, so the Define calls must come before
            // these adds.
            bucket.Add(isothermId);
            bucket.Add(flowsId);
            // The document's Events are the Events of this same bucket.
            var doc = new ResultsDoc(new Procedure(ProcedureType.Standard, 0, bucket));

            // The using block disposes the view model once both demonstrations are done.
            using (var viewModel = new BaseProcedureViewModel(doc, bucket, new List<ILimitsPool> { limits }))
            {
                IValidatableScalarProperty isotherm = viewModel.ValidatableProperties["IsothermTemperature"];
                // 150 lies inside the -90 to 600 temperature limits and 750 lies above the upper
                // bound of 600.
                foreach (string typed in new[] { "150", "750" })
                {
                    isotherm.Value = typed;
                    // GetErrors yields a non-generic sequence, hence Cast<string>; when it holds
                    // no messages the join gives "" and "none" is printed.
                    string errors = string.Join("; ", isotherm.GetErrors("Value").Cast<string>());
                    Console.WriteLine($"Typed {typed}: value {isotherm.Value} {isotherm.Units}, errors: {(errors == "" ? "none" : errors)}");
                }

                IScalarDoubleListProperty flows = viewModel.ListScalars["GasFlows"];
                flows.Add.Execute(null);
                Console.WriteLine($"Gas flows after Add: {string.Join(", ", flows.DoubleValues.Select(v => v.Value))} {flows.Units}");
            }

            // Without an argument the path is an empty string.
            string templatePath = args.Length > 0 ? args[0] : "";
            var selections = new AnalysisAndReportingSelections { ApplyAnalysisTemplate = true, AnalysisTemplatePath = templatePath };
            Console.WriteLine($"Analysis template '{templatePath}': {(selections.AnalysisTemplatePathValid ? "accepted" : "not accepted")}");
        }
    }
}
