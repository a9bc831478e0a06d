/*
 * Tests ValidatableProperty and ValidatablePropertyInclusions through INotifyDataErrorInfo.
 * Setting Value parses the text and cuts it to the precision when one is given. It records one
 * error for the Value property when the text is not a number or falls outside the bounds. Bound
 * and inclusion changes revalidate at once. Errors is shared with the other test classes through
 * using static.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CalroVex.ThermalResources.Properties;
using CalroVex.VelroLio.SupportClasses.Validators;
using Xunit;

namespace CalroVex.VelroLio.Tests
{
    public class ValidatablePropertyTests
    {
        /// <summary>
        /// Returns the errors for one property name, Value by default, as strings. GetErrors yields
        /// untyped items, which is why the Cast is needed.
        /// </summary>
        internal static string[] Errors(INotifyDataErrorInfo property, string name = "Value")
        {
            return property.GetErrors(name).Cast<string>().ToArray();
        }

        [Fact]
        public void ValueOutOfRangeGivesOneErrorShowingMinAndMax()
        {
            var property = new ValidatableProperty(0, 10, 5);

            property.Value = "12";

            Assert.Equal("0 to 10 units ", Assert.Single(Errors(property)));
            // An out-of-range number is still stored; only text that is not a number keeps the old
            // value.
            Assert.Equal(12, property.DoubleValue);
        }

        [Fact]
        public void ValueInRangeIsStoredAndShownAtItsPrecision()
        {
            var asTyped = new ValidatableProperty(0, 10, 5);
            var twoDecimals = new ValidatableProperty(0, 10, 5, 2);

            asTyped.Value = "3.14159";
            // Precision 2 cuts rather than rounds, so 1.239 becomes 1.23, not 1.24.
            twoDecimals.Value = "1.239";

            Assert.Equal("3.14159", asTyped.Value);
            Assert.Equal(1.23, twoDecimals.DoubleValue);
            Assert.Equal("1.23", twoDecimals.Value);
            Assert.Empty(Errors(twoDecimals));
        }

        [Fact]
        public void RepeatedDecimalPointsAreDroppedBeforeTheCut()
        {
            var property = new ValidatableProperty(0, 10, 5, 2);

            // With the extra points dropped the text reads 1.23, which the two-decimal cut leaves
            // as it is.
            property.Value = "1..2.3";

            Assert.Equal(1.23, property.DoubleValue);
            Assert.Empty(Errors(property));
        }

        [Fact]
        public void TextThatIsNoNumberKeepsTheLastGoodValue()
        {
            var property = new ValidatableProperty(0, 10, 4);

            property.Value = "abc";

            Assert.Equal(Resources.InvalidCharInput, Assert.Single(Errors(property)));
            // The last good value, 4, stays in place while the error is shown.
            Assert.Equal(4, property.DoubleValue);

            property.Value = "6";

            Assert.Empty(Errors(property));
        }

        [Fact]
        public void ChangingABoundRevalidatesAndShowsInTheRangeText()
        {
            var property = new ValidatableProperty(0, 10, 8);

            property.MaxValue = 5;

            Assert.Equal("0 to 5 units ", Assert.Single(Errors(property)));
            // ValidRangeText carries a Range Error prefix, unlike the error message.
            Assert.Equal("Range Error: 0 to 5", property.ValidRangeText);

            // The error stays after lowering Min alone and clears once Max returns to 10, because
            // each change revalidates.
            property.MinValue = -1;
            property.MaxValue = 10;

            Assert.Empty(Errors(property));
        }

        [Fact]
        public void WithFormatValueOffValueEchoesWhatWasTyped()
        {
            var property = new ValidatableProperty(0, 10, 5, 2) { FormatValue = false };

            property.Value = "7.000";

            Assert.Equal("7.000", property.Value);
            Assert.Equal(7, property.DoubleValue);
        }

        [Fact]
        public void CloneCopiesBoundsValueAndPrecisionAndValidates()
        {
            var property = new ValidatableProperty(1, 5, 3, 2);
            property.Value = "9";

            var clone = (ValidatableProperty)property.Clone();

            Assert.Equal(new[] { 1, 5, 9.0 }, new[] { clone.MinValue, clone.MaxValue, clone.DoubleValue });
            Assert.Equal(2, clone.Precision);
            // The clone reports the out-of-range 9 at once, without another Value set.
            Assert.Equal("1 to 5 units ", Assert.Single(Errors(clone)));
        }

        [Fact]
        public void ValueAmongTheInclusionsIsValidOutsideTheRange()
        {
            var property = new ValidatablePropertyInclusions(1, 10, new List<double> { 0 }, 5);

            property.Value = "0";
            Assert.Empty(Errors(property));

            property.Value = "20";
            Assert.Equal("1 to 10 inclusive, or 0", Assert.Single(Errors(property)));
            // For inclusions, the range text has no Range Error prefix and matches the message.
            Assert.Equal("1 to 10 inclusive, or 0", property.ValidRangeText);
        }

        [Fact]
        public void ChangingTheInclusionsRevalidates()
        {
            var property = new ValidatablePropertyInclusions(1, 10, new List<double>(), 20);

            property.AddInclusion(20);
            Assert.Empty(Errors(property));

            property.RemoveInclusion(20);
            // With no inclusions left, the message falls back to the Range Error form.
            Assert.Equal("Range Error: 1 to 10", Assert.Single(Errors(property)));

            property.SetInclusions(new List<double> { 20, 30 });
            Assert.Empty(Errors(property));

            property.ClearInclusions();
            Assert.Single(Errors(property));
        }
    }
}
