// Stand-in for the maker's CalroVex.CommonComponents.ResultsHandler assembly: a plain results
// document holding a procedure and its scalar pool.
using System;
using CalroVex.CommonComponents.General;

namespace CalroVex.CommonComponents.ResultsHandler
{
    public enum ProcedureType
    {
        Standard,
        Custom
    }

    /// <summary>
    /// Ids of scalars that procedures share.
    /// </summary>
    public static class ScalarIds
    {
        public static readonly Guid ProcedureExpressMode = new Guid("0b5a8f3e-9d1c-4f7a-b2e6-5c4d3a2b1e01");
    }

    public class Procedure
    {
        public Procedure(ProcedureType procedureType, int rampType, ScalarBucket scalarPool)
        {
            ProcedureType = procedureType;
            RampType = rampType;
            ScalarPool = scalarPool;
        }

        public ProcedureType ProcedureType { get; }
        public int RampType { get; }
        public ScalarBucket ScalarPool { get; }
    }

    public interface IResultsDoc
    {
        ChangeEvents Events { get; }
    }

    public interface IHasProcedure
    {
        Procedure Procedure { get; }
    }

    /// <summary>
    /// A document holding one procedure; its change notices are those of the procedure's scalars.
    /// </summary>
    public class ResultsDoc : IResultsDoc, IHasProcedure
    {
        public ResultsDoc(Procedure procedure)
        {
            Procedure = procedure;
        }

        public Procedure Procedure { get; }

        public ChangeEvents Events => Procedure.ScalarPool.Events;
    }
}
