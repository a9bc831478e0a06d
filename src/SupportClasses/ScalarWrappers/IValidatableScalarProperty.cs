using System;
using System.Collections.Generic;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler.InstrumentGeneral;
using CalroVex.VelroLio.SupportClasses.Validators;

namespace CalroVex.VelroLio.SupportClasses.ScalarWrappers
{
    /// <summary>
    /// Specialized interface to a ValidatableVariableProperty that contains a scalar (or the guid for one).
    /// </summary>
    public interface IValidatableScalarProperty : IValidatableVariableProperty, IScalarProperty
    {
        /// <summary>
        /// The limits collection to use for validation.
        /// </summary>
        List<ILimitsPool> Limits { get; }

        /// <summary>
        /// The scalar's value as an Int
        /// </summary>
        int ValueAsInt { get; set; }
    
        /// <summary>
        /// This getter or setter is for handling any ranges that are attached to a variable.  
        /// 
        /// By default this belongs to the same range pool as the Scalar's actual range, however, 
        /// on the UI library side, we can swap this to point to our somewhat more global ranges (under Procedures > Ranges)
        /// by running Scalar's setter (we're wrapping that... ) followed by this one.
        /// </summary>
        Guid OverridenRangeId { get; set; }
    }
}
