/*
 * Tests the dynamic range validators through GetValidationResult. The validators read Min, Max and
 * optional extras from the properties of the validated object that are named in their constructor.
 * Each test object installs a fresh variables handler, and Check wraps a Bounds instance in a
 * ValidationContext and returns only the error text. The cases cover absolute-value checks, an
 * excluded value and infinite bounds. They also cover messages formatted by a variable found by
 * property name, constant name or Guid text, non-string input, and the inclusion validator's
 * allowed list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.Variables;
using CalroVex.ThermalCommon;
using CalroVex.VelroLio.SupportClasses.Validators;
using Xunit;

namespace CalroVex.VelroLio.Tests
{
    public class RangeValidatorTests
    {
        /// <summary>
        /// An object a range validator reads its bounds and extras from by name.
        /// </summary>
        public class Bounds
        {
            /// <summary>
            /// The defaults give a range of 1 to 10, -99 as the excluded value and 0 as the only
            /// allowed extra value.
            /// </summary>
            public double Min { get; set; } = 1;
            public double Max { get; set; } = 10;
            public double Excluded { get; set; } = -99;
            public Guid OwnVariable { get; set; }
            public List<double> Allowed { get; set; } = new List<double> { 0 };
        }

        private readonly Guid _ownVariableId = Guid.NewGuid();

        public RangeValidatorTests()
        {
            // xUnit builds a new instance for every test, so each test starts with this handler
            // even after another test clears it. The theory below expects one, two and three
            // decimals for these three variables.
            TestVariables.Install(
                new Variable(_ownVariableId, "Length", "mm", 1, 1),
                new Variable(VariableConstants.Temperature, "Temperature", "°C", 2, 2),
                new Variable(ThermalVariableConstants.FlowRate, "Flow", "mL/min", 3, 3));
        }

        private static string Check(ValidationAttribute validator, object value, Bounds bounds = null)
        {
            // A null result means the value passed; otherwise only the message is returned.
            return validator.GetValidationResult(value, new ValidationContext(bounds ?? new Bounds()))?.ErrorMessage;
        }

        [Fact]
        public void AbsoluteRangeChecksTheMagnitude()
        {
            var absolute = new DynamicRangeVariableValidator("Min", "Max", null, true);
            var plain = new DynamicRangeVariableValidator("Min", "Max");

            // With the absolute flag, -5 is checked as 5 and passes, while -11 fails as 11.
            // Without the flag, -5 is simply below 1.
            Assert.Null(Check(absolute, "-5"));
            Assert.Equal("1 to 10 units ", Check(absolute, "-11"));
            Assert.Equal("1 to 10 units ", Check(plain, "-5"));
        }

        [Fact]
        public void ExcludedValuePassesOutsideTheRange()
        {
            var validator = new DynamicRangeVariableValidator("Min", "Max", "Excluded", null);

            // -99 matches Excluded and passes although it is outside 1 to 10; -98 does not match
            // and fails.
            Assert.Null(Check(validator, "-99"));
            Assert.NotNull(Check(validator, "-98"));
        }

        [Fact]
        public void InfiniteBoundMeansNoLimit()
        {
            var validator = new DynamicRangeVariableValidator("Min", "Max");

            Assert.Null(Check(validator, "1e9", new Bounds { Max = double.PositiveInfinity }));
            Assert.Null(Check(validator, "-1e9", new Bounds { Min = double.NegativeInfinity }));
        }

        [Theory]
        [InlineData("OwnVariable", "1.0 to 10.0 units mm")]
        [InlineData("Temperature", "1.00 to 10.00 units °C")]
        [InlineData("FlowRate", "1.000 to 10.000 units mL/min")]
        public void VariableConstantIsFoundByNameAndFormatsTheMessage(string variableConstant, string message)
        {
            // The third argument is resolved either as a Bounds property that holds a variable id
            // or as a named variable constant.
            var validator = new DynamicRangeVariableValidator("Min", "Max", variableConstant);

            Assert.Null(Check(validator, "5", new Bounds { OwnVariable = _ownVariableId }));
            Assert.Equal(message, Check(validator, "11", new Bounds { OwnVariable = _ownVariableId }));
        }

        [Fact]
        public void VariableGivenAsGuidTextFormatsTheMessage()
        {
            string temperature = VariableConstants.Temperature.ToString();

            Assert.Equal("1.00 to 10.00 units °C", Check(new DynamicRangeVariableValidator("Min", "Max", temperature), "11"));
            Assert.Equal("1.00 to 10.00 inclusive, or 0.00", Check(new DynamicRangeInclusionValidator("Min", "Max", "Allowed", temperature), "20"));
        }

        [Fact]
        public void NumbersAndNullAreCheckedWithoutThrowing()
        {
            var variable = new DynamicRangeVariableValidator("Min", "Max", "Temperature");
            var inclusion = new DynamicRangeInclusionValidator("Min", "Max", "Allowed", "Temperature");

            Assert.Null(Check(variable, 5.0));
            Assert.Equal("1.00 to 10.00 units °C", Check(variable, 11.0));
            Assert.Null(Check(inclusion, 0.0));
            Assert.Equal("1.00 to 10.00 inclusive, or 0.00", Check(inclusion, 20.0));
            Assert.Null(Check(new DynamicRangeVariableValidator("Min", "Max"), null));
        }

        [Fact]
        public void ConstantNamedWithoutAVariablesHandlerIsReported()
        {
            // The handler is cleared only for this test, since the next test's constructor
            // installs a new one.
            AppVariablesHelper.VariablesHandler = null;

            Assert.Equal("Cannot get VariablesHandler", Check(new DynamicRangeInclusionValidator("Min", "Max", "Allowed", "Temperature"), "5"));
        }

        [Fact]
        public void InclusionValidatorAcceptsAllowedValuesAndListsThemInTheVariablesFormat()
        {
            var validator = new DynamicRangeInclusionValidator("Min", "Max", "Allowed", "Temperature");

            Assert.Null(Check(validator, "0"));
            // The allowed value 0 is listed as 0.00, in the temperature variable's format.
            Assert.Equal("1.00 to 10.00 inclusive, or 0.00", Check(validator, "20"));
        }
    }
}
