/*
 * Checks the helpers that scan an object's validatable properties: one reports the current errors,
 * and the others revalidate and return the failing properties.
 */
using CalroVex.VelroLio.SupportClasses.Validators;
using Xunit;

namespace CalroVex.VelroLio.Tests
{
    public class ValidatablePropertyHelpersTests
    {
        public class Form
        {
            public IValidatableProperty InRange { get; } = new ValidatableProperty(0, 10, 5);
            public IValidatableProperty OutOfRange { get; } = new ValidatableProperty(0, 10, 50);
            public IHPTGAGasEnableValidatableProperty Gas { get; } = new HPTGAGasEnableValidatableProperty { Compatible = false };
            /// <summary>
            /// This property is declared as the concrete class, so the helpers skip it even though
            /// 5 is outside 0 to 1.
            /// </summary>
            public ValidatableProperty NotDeclaredAsTheInterface { get; } = new ValidatableProperty(0, 1, 5);
        }

        [Fact]
        public void ValidateAllRevalidatesAndListsTheFailingProperties()
        {
            var form = new Form();

            // Construction alone records no error, so OutOfRange still counts as valid at this
            // point.
            Assert.True(ValidatablePropertyHelpers.AllValidatablePropertiesValid(form));

            Assert.False(ValidatablePropertyHelpers.ValidateAllValidatableProperties(form, out var failed));
            Assert.Same(form.OutOfRange, Assert.Single(failed));
            Assert.False(ValidatablePropertyHelpers.AllValidatablePropertiesValid(form));

            Assert.True(ValidatablePropertyHelpers.ValidateAllHPTGAGasEnableValidatableProperties(form, out var failedGases));
            Assert.Empty(failedGases);

            // An incompatible gas is an error only once the gas is enabled.
            form.Gas.Enabled = true;

            Assert.False(ValidatablePropertyHelpers.ValidateAllHPTGAGasEnableValidatableProperties(form, out failedGases));
            Assert.Same(form.Gas, Assert.Single(failedGases));
        }
    }
}
