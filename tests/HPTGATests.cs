/*
 * Checks the HPTGA validators: linked flows that compare the sum of their enabled values with a
 * limit, a blending rate that is checked only while an enable flag is set, and a gas enable flag
 * that is an error while the gas is incompatible.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CalroVex.CommonComponents.Variables;
using CalroVex.ThermalResources.Properties;
using CalroVex.VelroLio.SupportClasses.Validators;
using Xunit;
using static CalroVex.VelroLio.Tests.ValidatablePropertyTests;

namespace CalroVex.VelroLio.Tests
{
    public class HPTGATests
    {
        public class Rate
        {
            public double Min => 1;
            public double Max => 10;
            public bool On { get; set; }
        }

        [Fact]
        public void LinkedFlowsShareTheirEnabledTotal()
        {
            Guid flowId = Guid.NewGuid();
            TestVariables.Install(new Variable(flowId, "Flow", "mL/min", 1, 1));
            IHPTGAFlowValidatableVariableProperty a = new HPTGAFlowValidatableVariableProperty(0, 100, 60, flowId, true, 150);
            IHPTGAFlowValidatableVariableProperty b = new HPTGAFlowValidatableVariableProperty(0, 100, 50, flowId, true, 150);
            IHPTGAFlowValidatableVariableProperty c = new HPTGAFlowValidatableVariableProperty(0, 100, 80, flowId, false, 150);
            // Every flow is linked to the other two, so a change on any one of them shows in the
            // totals and errors of all three.
            a.AddReferenceProperty(ref b);
            a.AddReferenceProperty(ref c);
            b.AddReferenceProperty(ref a);
            b.AddReferenceProperty(ref c);
            c.AddReferenceProperty(ref a);
            c.AddReferenceProperty(ref b);

            // Only a and b are enabled, so the total is 60 + 50 = 110.
            Assert.Equal(110, a.TotalValue);

            c.Enabled = true;

            // 60 + 50 + 80 = 190 is over the 150 limit, and every linked flow reports it, not only
            // c.
            Assert.Equal(190, b.TotalValue);
            Assert.All(new[] { a, b, c }, flow => Assert.Equal("total flow is greater than 150mL/min", Assert.Single(Errors(flow))));

            b.Enabled = false;

            // With b dropped the total is 60 + 80 = 140, which is within the limit.
            Assert.All(new[] { a, b, c }, flow => Assert.Empty(Errors(flow)));

            a.Value = "75";

            // 75 + 80 = 155 is over the limit again, but b is disabled and gets no error.
            Assert.Equal("total flow is greater than 150mL/min", Assert.Single(Errors(c)));
            Assert.Empty(Errors(b));
        }

        [Fact]
        public void BlendingRateIsCheckedOnlyWhileEnabled()
        {
            var validator = new HPTGABlendingRateValidator("Min", "Max", null, "On");
            var rate = new Rate();

            // The validator reads On by name from the context object, and while On is false, 50
            // passes although it is above Max.
            Assert.Null(validator.GetValidationResult("50", new ValidationContext(rate)));

            rate.On = true;

            Assert.NotNull(validator.GetValidationResult("50", new ValidationContext(rate)));
            Assert.Null(validator.GetValidationResult("5", new ValidationContext(rate)));
        }

        [Fact]
        public void GasEnabledWhileIncompatibleIsAnError()
        {
            var gas = new HPTGAGasEnableValidatableProperty(true, false);

            Assert.Equal(Resources.IncompatibleGases, Assert.Single(Errors(gas, "Enabled")));

            gas.Enabled = false;

            Assert.False(gas.HasErrors);
        }
    }
}
