/*
 * Checks BaseProcedureViewModel, which wraps each scalar of a procedure fixture in a typed
 * property object, sorts these into lists by kind (validatable numbers, booleans, strings, double
 * lists, boolean lists and scalar lists) and finds them by display name. Each test builds its view
 * model from the fixture field's document, bucket and limits list. xUnit makes a new instance of
 * the test class for each test, so each test starts from a fresh fixture. The tests write through
 * the wrappers and check the scalar, change the scalar and check the wrappers, and drive the list
 * commands. Later tests check that limit changes revalidate, and that Dispose unhooks the wrappers
 * and the view model from the document, bucket and user type.
 */
using System;
using System.Linq;
using System.Threading;
using CalroVex.CommonComponents.General;
using CalroVex.CommonComponents.ResultsHandler;
using CalroVex.CommonComponents.Variables;
using CalroVex.Utils;
using CalroVex.VelroLio.SupportClasses.ScalarWrappers;
using CalroVex.VelroLio.SupportClasses.ViewModels;
using Xunit;
using static CalroVex.VelroLio.Tests.ValidatablePropertyTests;

namespace CalroVex.VelroLio.Tests
{
    public class BaseProcedureViewModelTests
    {
        /// <summary>
        /// A procedure editor's view model, as a program derives one.
        /// </summary>
        private class TemperatureViewModel : BaseProcedureViewModel
        {
            /// <summary>
            /// Passes the fixture's document, bucket and limits list to the base constructor, the
            /// same three that NewViewModel uses.
            /// </summary>
            public TemperatureViewModel(ProcedureFixture procedure)
                : base(procedure.Doc, procedure.Bucket, procedure.LimitsList)
            {
            }

            /// <summary>
            /// Counts calls to the docChanged override below: 1 after one scalar change in the
            /// document test, and 2 by its end.
            /// </summary>
            public int DocChanges { get; private set; }

            /// <summary>
            /// Overridden so the document test can see that a user-type change raises
            /// PropertyChanged for ThumbnailString. With the fixture's temperature of 25 it reads
            /// 25.0000°C once the user type is Advanced.
            /// </summary>
            public override string ThumbnailString => PropValueUnits("Temperature");

            /// <summary>
            /// Gathers the name-based lookups for Temperature in one array, expected as 25.00, 25,
            /// °C and the variable name Temperature.
            /// </summary>
            public string[] Texts => new[] { PropValue("Temperature"), PropValueInt("Temperature"), PropUnits("Temperature"), ((Variable)PropVariable("Temperature")).Name };

            /// <summary>
            /// Only counts; base.docChanged is not called, so whatever the base does on a document
            /// change is skipped for this class.
            /// </summary>
            protected override void docChanged(object sender, SingleEventArgs e) => DocChanges++;
        }

        private readonly ProcedureFixture _procedure = new ProcedureFixture();

        private BaseProcedureViewModel NewViewModel() => new BaseProcedureViewModel(_procedure.Doc, _procedure.Bucket, _procedure.LimitsList);

        /// <summary>
        /// Returns the DisplayableName of each wrapper's scalar in list order, so the assertions
        /// check both membership and order.
        /// </summary>
        private static string[] Names<T>(ScalarPropertyList<T> list) where T : IScalarProperty
        {
            return list.Select(p => p.ScalarReference.DisplayableName).ToArray();
        }

        [Fact]
        public void EachKindOfScalarGetsItsWrapper()
        {
            BaseProcedureViewModel viewModel = NewViewModel();

            // A scalar may sit in more than one list: GasSelection is both validatable and a
            // scalar list, and Gases is both a boolean and a boolean list.
            Assert.Equal(new[] { "Temperature", "GasSelection" }, Names(viewModel.ValidatableProperties));
            Assert.Equal(new[] { "Enabled", "Gases", "ExpressMode" }, Names(viewModel.BooleanProperties));
            Assert.Equal(new[] { "Label" }, Names(viewModel.StringProperties));
            Assert.Equal(new[] { "Flows" }, Names(viewModel.ListScalars));
            Assert.Equal(new[] { "Gases" }, Names(viewModel.BoolListScalars));
            Assert.Equal(new[] { "GasSelection" }, Names(viewModel.ScalarListScalars));
            Assert.Equal(ProcedureType.Custom, viewModel.ProcedureType);
            Assert.Equal(3, viewModel.RampType);
            Assert.Equal(UserLevels.Supervisor, viewModel.UserLevel);
        }

        [Fact]
        public void LookupByNameFindsTheWrapperOrAddsTheScalar()
        {
            BaseProcedureViewModel viewModel = NewViewModel();

            // The string indexer returns a wrapper around the same Scalar object the fixture
            // holds, not an equal one.
            Assert.Same(_procedure.Scalar("Temperature"), viewModel.ValidatableProperties["Temperature"].ScalarReference);
            Assert.Same(_procedure.Scalar("Flows"), viewModel.ListScalars["Flows"].ScalarReference);

            // Soak has no wrapper yet. Asking for it by name adds the scalar to the bucket and a
            // third wrapper to the list, which reads 7.00.
            IValidatableScalarProperty soak = viewModel.ValidatableProperties["Soak"];

            Assert.True(_procedure.Bucket.Contains(ProcedureFixture.Id("Soak")));
            Assert.Equal("7.00", soak.Value);
            Assert.Equal(3, viewModel.ValidatableProperties.Count);
        }

        [Fact]
        public void TypedValueReachesTheScalarAndIsCheckedAgainstItsLimit()
        {
            IValidatableScalarProperty temperature = NewViewModel().ValidatableProperties["Temperature"];
            Scalar scalar = _procedure.Scalar("Temperature");

            // The range text is the limit's low and high with two decimals, the word to, and the
            // units: 0.00 to 100.00 °C.
            Assert.Equal("0.00 to 100.00 °C", temperature.ValidRangeText);

            // A parsable text is written to the scalar at once; 42.5 lies inside 0 to 100, so it
            // gives no error.
            temperature.Value = "42.5";
            Assert.Equal(42.5, scalar.GetDouble());
            Assert.Empty(Errors(temperature));

            temperature.Value = "150";
            Assert.Equal("Enter a value in range 0.00 to 100.00 °C", Assert.Single(Errors(temperature)));

            // After the unparsable text, the next out-of-range value leaves exactly one error, the
            // range message, so nothing raised by "abc" lingers.
            temperature.Value = "abc";
            temperature.Value = "150";
            Assert.Equal("Enter a value in range 0.00 to 100.00 °C", Assert.Single(Errors(temperature)));

            // Changes made on the scalar side flow back: the wrapper reads 60 as 60.00 and 60 and
            // revalidates, which clears the error left by 150.
            scalar.SetNumericValue(60);
            Assert.Equal("60.00", temperature.Value);
            Assert.Equal(60, temperature.ValueAsInt);
            Assert.Empty(Errors(temperature));
        }

        [Fact]
        public void OverrideRangeAndLimitChangesRevalidate()
        {
            IValidatableScalarProperty temperature = NewViewModel().ValidatableProperties["Temperature"];

            // The fixture's temperature of 25 lies outside the narrow range of 30 to 40, so
            // choosing that range gives one error. Guid.Empty drops the override, and 25 is valid
            // again under 0 to 100.
            temperature.OverridenRangeId = ProcedureFixture.NarrowRange;
            Assert.Equal("Enter a value in range 30.00 to 40.00 °C", Assert.Single(Errors(temperature)));

            temperature.OverridenRangeId = Guid.Empty;
            Assert.Empty(Errors(temperature));

            // A limit change revalidates through ErrorsChanged. The test waits up to ten seconds
            // for that event instead of checking at once, because the revalidation may come later
            // or on another thread.
            using (var revalidated = new ManualResetEventSlim())
            {
                temperature.ErrorsChanged += (sender, e) => revalidated.Set();
                _procedure.Limits.SetLimit(ProcedureFixture.TemperatureRange, 50, 100);

                Assert.True(revalidated.Wait(TimeSpan.FromSeconds(10)));
            }

            // 25 is now below the new low of 50.
            Assert.Equal("Enter a value in range 50.00 to 100.00 °C", Assert.Single(Errors(temperature)));
        }

        [Fact]
        public void DisposedPropertyNoLongerFollowsItsLimits()
        {
            IValidatableScalarProperty temperature = NewViewModel().ValidatableProperties["Temperature"];
            temperature.Value = "150";
            // The value 150 leaves an error before Dispose. Widening the limit to 0 to 200 would
            // clear it, but a disposed wrapper must not revalidate, so no ErrorsChanged may arrive
            // within one second.
            temperature.Dispose();

            using (var revalidated = new ManualResetEventSlim())
            {
                temperature.ErrorsChanged += (sender, e) => revalidated.Set();
                _procedure.Limits.SetLimit(ProcedureFixture.TemperatureRange, 0, 200);

                Assert.False(revalidated.Wait(TimeSpan.FromSeconds(1)));
            }
        }

        [Fact]
        public void BooleanAndStringWrappersWriteAndFollowTheirScalar()
        {
            BaseProcedureViewModel viewModel = NewViewModel();
            IScalarBooleanProperty enabled = viewModel.BooleanProperties["Enabled"];
            IScalarStringProperty label = viewModel.StringProperties["Label"];

            // Writes reach the scalar, and SetValue on the scalar is read back by the wrappers,
            // for booleans and strings alike.
            enabled.Value = true;
            label.Value = "second";
            Assert.True(_procedure.Scalar("Enabled").GetBool());
            Assert.Equal("second", _procedure.Scalar("Label").GetString());

            _procedure.Scalar("Enabled").SetValue(false);
            _procedure.Scalar("Label").SetValue("third");
            Assert.False(enabled.Value);
            Assert.Equal("third", label.Value);

            // Gases is a list scalar: writing false through its plain boolean wrapper leaves its
            // first element true.
            viewModel.BooleanProperties["Gases"].Value = false;
            Assert.True(_procedure.Scalar("Gases").GetBool(0));
        }

        [Fact]
        public void DoubleListCommandsChangeTheScalarAndTheWrappersFollow()
        {
            IScalarDoubleListProperty flows = NewViewModel().ListScalars["Flows"];
            Scalar scalar = _procedure.Scalar("Flows");
            int reEvaluations = 0;
            // Counts re-evaluations of RemoveLastDouble; one Add must raise exactly one, since
            // adding can change whether removing is allowed.
            flows.RemoveLastDouble.CanExecuteChanged += (sender, e) => reEvaluations++;

            // Trace of Flows: it starts as 1, 2, 3 and Add appends 1. SetValue(3, 9) shows at
            // index 3, and typing 5.5 at index 1 reaches the scalar. Removing the last entry and
            // setting index 0 to 4 then gives 4, 5.5, 3.
            flows.Add.Execute(null);
            Assert.Equal(new[] { 1.0, 2, 3, 1 }, flows.DoubleValues.Select(v => v.DoubleValue));
            Assert.Equal(1, reEvaluations);

            scalar.SetValue(3, 9.0);
            Assert.Equal(9, flows.DoubleValues[3].DoubleValue);

            flows.DoubleValues[1].Value = "5.5";
            Assert.Equal(5.5, scalar.GetDouble(1));

            flows.RemoveLastDouble.Execute(null);
            scalar.SetValue(0, 4.0);
            Assert.Equal(new[] { 4.0, 5.5, 3 }, flows.DoubleValues.Select(v => v.DoubleValue));

            // ResetListValues zeroes each entry and keeps the count of three. ResetList instead
            // cuts the scalar to one entry, and with one entry RemoveLastDouble may not run.
            flows.ResetListValues.Execute(null);
            Assert.Equal(new[] { 0.0, 0, 0 }, flows.DoubleValues.Select(v => v.DoubleValue));

            flows.ResetList.Execute(null);
            Assert.Equal(1, scalar.Count);
            Assert.False(flows.RemoveLastDouble.CanExecute(null));

            // Add stays enabled until the list holds 48 entries, and the wrapper list grows along
            // with the scalar.
            while (flows.Add.CanExecute(null))
            {
                flows.Add.Execute(null);
            }

            Assert.Equal(48, scalar.Count);
            Assert.Equal(48, flows.DoubleValues.Count);
            Assert.Equal("mL/min", flows.Units);

            // With no variables handler, the units text reads the word Null instead of mL/min.
            AppVariablesHelper.VariablesHandler = null;
            Assert.Equal("Null", flows.Units);
        }

        [Fact]
        public void BooleanListCommandsChangeTheScalarAndTheWrappersFollow()
        {
            IScalarBooleanListProperty gases = NewViewModel().BoolListScalars["Gases"];
            Scalar scalar = _procedure.Scalar("Gases");

            // Gases starts with two entries and Add makes three. The scalar's false at index 2 and
            // the wrapper's true at index 1 each show on the other side.
            gases.Add.Execute(null);
            scalar.SetValue(2, false);
            gases.BoolValues[1].Value = true;
            Assert.Equal(new[] { true, true, false }, gases.BoolValues.Select(v => v.Value));
            Assert.True(scalar.GetBool(1));

            gases.RemoveLastBool.Execute(null);
            Assert.Equal(2, gases.BoolValues.Count);

            // ResetList rebuilds the list as five entries, all true, and ResetListValues then sets
            // every entry false.
            gases.ResetList.Execute(null);
            Assert.Equal(5, scalar.Count);
            Assert.All(gases.BoolValues, v => Assert.True(v.Value));

            gases.ResetListValues.Execute(null);
            Assert.All(gases.BoolValues, v => Assert.False(v.Value));
        }

        [Fact]
        public void ScalarListShowsTheListsVariablesAndFollowsTheSelection()
        {
            IScalarScalarListProperty gas = NewViewModel().ScalarListScalars["GasSelection"];

            // Each variable of the list shows as its name with its units in brackets. The
            // selection starts on Flow, so the current unit is mL/min.
            Assert.Equal(new[] { "Temperature (°C)", "Flow (mL/min)" }, gas.ScalarStrings);
            Assert.Equal("mL/min", gas.SelectedVariableCurrentUnit);

            // Setting the scalar to index 0 moves the selection to Temperature and its unit to °C.
            _procedure.Scalar("GasSelection").SetValue(0);

            Assert.Equal("Temperature", ((Variable)gas.SelectedScalar).Name);
            Assert.Equal("°C", gas.SelectedVariableCurrentUnit);
        }

        [Fact]
        public void DocumentBucketAndPreferencesReachTheViewModelUntilDisposed()
        {
            var viewModel = new TemperatureViewModel(_procedure);
            int thumbnails = 0;
            viewModel.PropertyChanged += (sender, e) => thumbnails += e.PropertyName == "ThumbnailString" ? 1 : 0;

            // Setting ExpressMode to false turns UnlimitedMode on and reaches the view model as
            // one docChanged call.
            Assert.False(viewModel.UnlimitedMode);
            _procedure.Scalar("ExpressMode").SetValue(false);
            Assert.True(viewModel.UnlimitedMode);
            Assert.Equal(1, viewModel.DocChanges);

            Assert.Equal(new[] { "25.00", "25", "°C", "Temperature" }, viewModel.Texts);
            // A user-type change raises ThumbnailString once, and the text then has four decimals
            // and no space before the units.
            _procedure.SetUserType(UserType.Advanced);
            Assert.Equal(1, thumbnails);
            Assert.Equal("25.0000°C", viewModel.ThumbnailString);

            IScalarDoubleListProperty flows = viewModel.ListScalars["Flows"];
            flows.Add.Execute(null);
            // A bucket commit rebuilds the wrappers: the Flows wrapper is a new object, built from
            // the four committed entries.
            _procedure.Bucket.Commit();
            Assert.NotSame(flows, viewModel.ListScalars["Flows"]);
            Assert.Equal(4, viewModel.ListScalars["Flows"].DoubleValues.Count);
            // These wrappers are taken before Dispose so that the test can see what Dispose does
            // to them.
            IScalarStringProperty label = viewModel.StringProperties["Label"];
            IScalarBooleanListProperty gases = viewModel.BoolListScalars["Gases"];
            IScalarScalarListProperty gas = viewModel.ScalarListScalars["GasSelection"];

            // After Dispose, a user-type change raises no ThumbnailString. The old Label wrapper
            // keeps first although the scalar holds after, and the list wrappers drop their
            // contents to null. DocChanges ends at 2, exactly one more call since the first check.
            viewModel.Dispose();
            thumbnails = 0;
            _procedure.SetUserType(UserType.Standard);
            _procedure.Scalar("Flows").Add(2.0);
            _procedure.Bucket.Commit();
            Assert.Equal(0, thumbnails);
            Assert.Equal(2, viewModel.DocChanges);
            _procedure.Scalar("Label").SetValue("after");
            Assert.Equal("first", label.Value);
            Assert.Null(gases.BoolValues);
            Assert.Null(gas.ScalarStrings);
        }

        /// <summary>
        /// A document that holds no procedure.
        /// </summary>
        private class DocWithoutProcedure : IResultsDoc, IHasProcedure
        {
            public ChangeEvents Events { get; } = new ChangeEvents();
            /// <summary>
            /// This null procedure is what the test below expects to turn UnlimitedMode on.
            /// </summary>
            public Procedure Procedure => null;
        }

        [Fact]
        public void DocWithoutAProcedureIsUnlimited()
        {
            var viewModel = new BaseProcedureViewModel(new DocWithoutProcedure(), _procedure.Bucket, _procedure.LimitsList);

            Assert.True(viewModel.UnlimitedMode);
        }

        [Fact]
        public void CloneOfAValidatableScalarPropertyValidatesLikeItsSource()
        {
            IValidatableScalarProperty temperature = NewViewModel().ValidatableProperties["Temperature"];
            temperature.Value = "150";

            // The clone shares the source's Variable object and carries its value 150.00 and the
            // same range error.
            var clone = (IValidatableScalarProperty)temperature.Clone();

            Assert.Same(temperature.Variable, clone.Variable);
            Assert.Equal("150.00", clone.Value);
            Assert.Equal(Errors(temperature), Errors(clone));
        }
    }
}
