// Stand-in for the maker's CalroVex.ThermalResources and CalroVex.ThermalCommon assemblies: the
// shared message strings and the ids of the thermal variables.
using System;

namespace CalroVex.ThermalResources.Properties
{
    public class Resources
    {
        public static string InvalidCharInput => "Invalid character in input";

        public static string IncompatibleGases => "The selected gases are incompatible";

        public static string to => "to";
    }
}

namespace CalroVex.ThermalCommon
{
    /// <summary>
    /// Ids of the thermal variables, looked up by field name.
    /// </summary>
    public static class ThermalVariableConstants
    {
        public static readonly Guid FlowRate = new Guid("3c7e1d9a-5b2f-4e8c-a6d4-9f0b1e2c3d02");
    }
}
