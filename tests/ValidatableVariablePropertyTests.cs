/*
 * Tests ValidatableVariableProperty against a temperature variable that is installed fresh for
 * each test. The variable supplies the units and the decimals used to show values and ranges. User
 * type changes in its preferences reformat the value and revalidate it, and the truncate option
 * cuts input at the variable's precision.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CalroVex.CommonComponents.Variables;
using CalroVex.ThermalResources.Properties;
using CalroVex.VelroLio.SupportClasses.Validators;
using Xunit;
using static CalroVex.VelroLio.Tests.ValidatablePropertyTests;

namespace CalroVex.VelroLio.Tests
{
    public class ValidatableVariablePropertyTests
    {
        private readonly Guid _temperatureId = Guid.NewGuid();
        private readonly VariablesHandler _handler;

        public ValidatableVariablePropertyTests()
        {
            // The tests expect two decimals for the default user type and four after switching to
            // Advanced.
            _handler = TestVariables.Install(new Variable(_temperatureId, "Temperature", "°C", 2, 4));
        }

        [Fact]
        public void VariableFormatsAndParsesTheValue()
        {
            var property = new ValidatableVariableProperty(0, 100, 25, _temperatureId);

            Assert.Equal("25.00", property.Value);
            Assert.Equal("°C", property.Units);
            Assert.Equal("Range Error: 0.00 to 100.00", property.ValidRangeText);

            property.Value = "12.3456";
            // The full parsed value is kept, and only the shown text is rounded, so 12.3456 is
            // shown as 12.35.
            Assert.Equal(12.3456, property.DoubleValue);
            Assert.Equal("12.35", property.Value);

            // An explicit Precision overrides the variable's two decimals for display.
            property.Precision = 1;
            Assert.Equal("12.3", property.Value);

            property.Value = "150";
            Assert.Equal("0.00 to 100.00 units °C", Assert.Single(Errors(property)));

            property.Value = "abc";
            Assert.Equal(Resources.InvalidCharInput, Assert.Single(Errors(property)));
            // The rejected text leaves the earlier out-of-range 150 in place.
            Assert.Equal(150, property.DoubleValue);
        }

        [Fact]
        public void PreferenceChangeRaisesValueUnitsAndRangeAndRevalidates()
        {
            var property = new ValidatableVariableProperty(0, 100, 150, _temperatureId);
            // Construction does not report the out-of-range 150, so validation is forced before
            // the preference change.
            property.ReValidate();
            var raised = new List<string>();
            property.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            ((VariablePreferences)_handler.VariablePreferences).UserType = UserType.Advanced;

            Assert.Equal(new[] { "Value", "Units", "ValidRangeText" }, raised);
            // Both the value and the error message now use the four decimals for Advanced users.
            Assert.Equal("150.0000", property.Value);
            Assert.Equal("0.0000 to 100.0000 units °C", Assert.Single(Errors(property)));
        }

        [Fact]
        public void TruncateCutsTowardZeroAtTheVariablesPrecision()
        {
            var property = new ValidatableVariableProperty(-10, 10, 0, _temperatureId, truncate: true);

            property.Value = "1.239";
            Assert.Equal(1.23, property.DoubleValue);

            property.Value = "-1.239";
            // Truncation is toward zero, so -1.239 gives -1.23, not -1.24.
            Assert.Equal(-1.23, property.DoubleValue);

            property.Value = "x";
            Assert.Equal(Resources.InvalidCharInput, Assert.Single(Errors(property)));

            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the comma is the decimal separator, so 1,239 parses as 1.239. The
            // finally block restores the culture for the tests that follow.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                property.Value = "1,239";
                Assert.Equal(1.23, property.DoubleValue);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
