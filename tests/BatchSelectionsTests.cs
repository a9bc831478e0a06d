/*
 * Checks AnalysisAndReportingSelections and GuardianAnalysisAndReportingSelections. In the first,
 * each of three choices (analysis template, report template, control chart) pairs an on/off flag
 * with a file path and a validity flag. The second enables the choices from the current user's
 * Guardian settings. xUnit builds the class before each test and calls Dispose after it, so each
 * test gets its own empty folder under the temp path, deleted with its files afterwards. NewFile
 * makes paths real by writing empty files, because a switched-on path must name an existing file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalroVex.PublicInterfaces.Guardian;
using CalroVex.VelroLio.Controls.BatchProcessing;
using Xunit;

namespace CalroVex.VelroLio.Tests
{
    public class BatchSelectionsTests : IDisposable
    {
        /// <summary>
        /// A new Guid for each instance gives each test a folder that no other test uses.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public BatchSelectionsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the files that NewFile made.
            Directory.Delete(_folder, true);
        }

        private string NewFile(string name)
        {
            string path = Path.Combine(_folder, name);
            File.WriteAllText(path, "");
            return path;
        }

        [Fact]
        public void SwitchedOnChoiceNeedsAnExistingFileWithItsExtension()
        {
            // The file is never created, yet the path counts as valid while ApplyAnalysisTemplate
            // is off: a choice that is not in use is not checked.
            var selections = new AnalysisAndReportingSelections { AnalysisTemplatePath = Path.Combine(_folder, "missing.taant") };

            Assert.True(selections.AnalysisTemplatePathValid);
            Assert.False(selections.AnyErrors);

            // Once the choice is on, the missing file makes the path invalid and AnyErrors true.
            // An existing file with the report extension .tarpt still fails; only an existing
            // .taant file passes.
            selections.ApplyAnalysisTemplate = true;
            Assert.False(selections.AnalysisTemplatePathValid);
            Assert.True(selections.AnyErrors);

            selections.AnalysisTemplatePath = NewFile("report.tarpt");
            Assert.False(selections.AnalysisTemplatePathValid);

            selections.AnalysisTemplatePath = NewFile("analysis.taant");
            Assert.True(selections.AnalysisTemplatePathValid);
            Assert.False(selections.AnyErrors);
        }

        [Fact]
        public void EachChoiceAcceptsItsOwnExtension()
        {
            // Both files exist but their extensions are swapped, so both choices fail; the report
            // needs .tarpt and the control chart needs .tri.
            var selections = new AnalysisAndReportingSelections
            {
                ApplyReportTemplate = true,
                SendResultsToControlChart = true,
                ReportTemplatePath = NewFile("chart.tri"),
                ControlChartPath = NewFile("report.tarpt")
            };

            Assert.False(selections.ReportTemplatePathValid);
            Assert.False(selections.ControlChartPathValid);

            selections.ReportTemplatePath = NewFile("report.tarpt");
            selections.ControlChartPath = NewFile("chart.tri");

            Assert.True(selections.ReportTemplatePathValid);
            Assert.True(selections.ControlChartPathValid);
            Assert.False(selections.AnyErrors);
        }

        [Fact]
        public void SettingAFlagOrAPathRaisesItAndItsValidity()
        {
            var selections = new AnalysisAndReportingSelections();
            var raised = new List<string>();
            selections.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            selections.SendResultsToControlChart = true;
            // Setting the same path twice raises it only once, so a repeated value raises nothing.
            // Each raise of a flag or path is followed by a raise of its validity property.
            selections.ReportTemplatePath = "x";
            selections.ReportTemplatePath = "x";

            Assert.Equal(new[] { "SendResultsToControlChart", "ControlChartPathValid", "ReportTemplatePath", "ReportTemplatePathValid" }, raised);
        }

        [Fact]
        public void GuardianPermissionsDriveTheChoicesUntilDisposed()
        {
            var guardian = new Guardian();
            // The cast reaches SetEnabled, which the user interface lacks; each call raises
            // SettingChanged.
            var user = (GuardianUser)guardian.CurrentUser;
            var selections = new GuardianAnalysisAndReportingSelections(guardian);
            var raised = new List<string>();
            selections.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // The analyze-data setting alone enables both the analysis template and the control
            // chart, raised in that order. The report template waits for its own setting.
            user.SetEnabled(SettingConstants.AnalyzeDataSetting, true);

            Assert.Equal(new[] { "EnableAnalysisTemplate", "EnableControlChart" }, raised);
            Assert.True(selections.EnableAnalysisTemplate);
            Assert.True(selections.EnableControlChart);
            Assert.False(selections.EnableReportTemplate);

            raised.Clear();
            user.SetEnabled(SettingConstants.GenerateReportFromTemplateSetting, true);

            Assert.Equal(new[] { "EnableReportTemplate" }, raised);
            Assert.True(selections.EnableReportTemplate);

            // After Dispose the selections no longer follow the user's SettingChanged, so turning
            // a setting off raises nothing.
            selections.Dispose();
            raised.Clear();
            user.SetEnabled(SettingConstants.AnalyzeDataSetting, false);

            Assert.Empty(raised);
        }
    }
}
