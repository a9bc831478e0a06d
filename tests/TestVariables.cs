using System;
using CalroVex.CommonComponents.Variables;
using Xunit;

// The library reads the application's variables handler from a static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CalroVex.VelroLio.Tests
{
    /// <summary>
    /// Sets up the application's variables handler as a program would.
    /// </summary>
    internal static class TestVariables
    {
        public static VariablesHandler Install(params Variable[] variables)
        {
            var handler = new VariablesHandler(new VariablePreferences());
            foreach (Variable variable in variables)
            {
                handler.Add(variable);
            }

            AppVariablesHelper.VariablesHandler = handler;
            return handler;
        }
    }
}
