using System;
using System.Collections.Generic;
using System.ComponentModel;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.VelroLio.SupportClasses.ScalarWrappers;
using CalroVex.Utils;

namespace CalroVex.VelroLio.SupportClasses.ViewModels
{
    /// <summary>
    /// Interface for the base procedure view model
    /// </summary>
    public interface IBaseProcedureViewModel : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Returns the Procedures ScalarBucket
        /// </summary>
        ScalarBucket ProcedureScalarBucket { get; }

        /// <summary>
        /// Validatable Properties
        /// </summary>
        ScalarPropertyList<IValidatableScalarProperty> ValidatableProperties { get; }

        /// <summary>
        /// Doc reference
        /// </summary>
        IResultsDoc Doc { get; }

        /// <summary>
        /// The limits collection to use for validation.
        /// </summary>
        List<ILimitsPool> Limits { get; set; }

        /// <summary>
        /// Boolean Properties
        /// </summary>
        ScalarPropertyList<IScalarBooleanProperty> BooleanProperties { get; }
        /// <summary>
        /// GetLastUserLevel
        /// </summary>
        UserLevels UserLevel { get; }

        /// <summary>
        /// Get all Procedure Scalars 
        /// </summary>
        List<Scalar> AllScalars { get; }

        /// <summary>
        /// Get all List Scalars populated in this Base Procedure
        /// </summary>
        ScalarPropertyList<IScalarDoubleListProperty> ListScalars { get; }

        /// <summary>
        /// Thumbnail string for the procedure
        /// </summary>
        string ThumbnailString { get; }

        /// <summary>
        /// Procedure Type.
        /// </summary>
        ProcedureType ProcedureType { get; }

        /// <summary>
        /// The type of ramp that the procedure is using.  
        /// </summary>
        int RampType { get; }


        /// <summary>
        /// The procedures unlimited mode (if present)
        /// </summary>
        bool UnlimitedMode { get; }
    }
}
