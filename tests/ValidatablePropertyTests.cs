using System.Linq;
using CalroVex.VelroLio.SupportClasses.Validators;
using Xunit;

namespace CalroVex.VelroLio.Tests
{
    public class ValidatablePropertyTests
    {
        [Fact]
        public void ValueOutOfRangeGivesOneErrorShowingMinAndMax()
        {
            var property = new ValidatableProperty(0, 10, 5);

            property.Value = "12";

            string error = property.GetErrors(nameof(property.Value)).Cast<string>().Single();
            Assert.Contains("0", error);
            Assert.Contains("10", error);
            Assert.Equal(12, property.DoubleValue);
        }
    }
}
