/*
 * Holds the batch-processing choices of whether to apply an analysis template, apply a report
 * template and send results to a control chart, each with its own file path, and announces every
 * change for data binding. Validity is not stored but computed on each read from a toggle and its
 * path. For that reason each toggle setter and each path setter raises a notification for itself
 * and for the matching ...PathValid property. A path counts as valid when its option is off, or
 * when the file exists and its extension contains the expected one. AnyErrors folds the three
 * checks together.
 */
namespace CalroVex.VelroLio.Controls.BatchProcessing
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.IO;
    using CalroVex.BatchProcessing;

    public class AnalysisAndReportingSelections : IAnalysisAndReportingSelectionsUI
    {
        #region Private Data Members

        /// <summary>
        /// Paths start empty. With an option switched on, File.Exists("") returns false, so that
        /// path reads invalid until a real file is set.
        /// </summary>
        private string _analysisTemplatePath = "";
        private string _reportTemplatePath = "";
        private string _controlChartPath = "";
        private string _defaultAnalysisPath = "";
        private string _defaultReportPath = "";
        private string _defaultControlPath = "";

        /// <summary>
        /// Options start off, so on a new instance all three ...PathValid properties read true and
        /// AnyErrors reads false.
        /// </summary>
        private bool _applyAnalysisTemplate;
        private bool _applyReportTemplate;
        private bool _sendResultsToControlChart;

        /// <summary>
        /// Enable flags start true. They are only stored and announced here; nothing in this class
        /// reads them.
        /// </summary>
        private bool _enableAnalysisTemplate = true;
        private bool _enableReportTemplate = true;
        private bool _enableControlChart = true;

        /// <summary>
        /// Matched against Path.GetExtension, which keeps the leading dot. For example, "run.tarpt"
        /// yields ".tarpt".
        /// </summary>
        private const string reportExt = ".tarpt";
        private const string analysisExt = ".taant";
        private const string controlChartExt = ".tri";

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name only when no argument is given. The setters here
        /// always pass nameof explicitly, because they also announce validity properties they are
        /// not called from.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Dispose implementation

        /// <summary>
        /// Empty and virtual. This class holds nothing to release, so subclasses override it for
        /// their own resources.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion

        #region IAnalysisAndReportingSelections Members

        public bool ApplyAnalysisTemplate
        {
            get => _applyAnalysisTemplate;
            set
            {
                // Returning early on an equal value keeps a binding that writes back the same
                // value from raising notifications again.
                if (_applyAnalysisTemplate == value)
                    return;

                _applyAnalysisTemplate = value;
                RaisePropertyChanged(nameof(ApplyAnalysisTemplate));
                // Validity depends on this toggle, so bound validation refreshes when the option
                // flips even though the path is unchanged.
                RaisePropertyChanged(nameof(AnalysisTemplatePathValid));
            }
        }

        public bool ApplyReportTemplate
        {
            get => _applyReportTemplate;
            set
            {
                if (_applyReportTemplate == value)
                    return;

                _applyReportTemplate = value;
                RaisePropertyChanged(nameof(ApplyReportTemplate));
                RaisePropertyChanged(nameof(ReportTemplatePathValid));
            }
        }

        public bool SendResultsToControlChart
        {
            get => _sendResultsToControlChart;
            set
            {
                if (_sendResultsToControlChart == value)
                    return;

                _sendResultsToControlChart = value;
                RaisePropertyChanged(nameof(SendResultsToControlChart));
                RaisePropertyChanged(nameof(ControlChartPathValid));
            }
        }

        public string AnalysisTemplatePath
        {
            get => _analysisTemplatePath;
            set
            {
                // Uses ordinal string equality, so a path that differs only in letter case counts
                // as a change and raises both notifications.
                if (_analysisTemplatePath == value)
                    return;

                _analysisTemplatePath = value;
                RaisePropertyChanged(nameof(AnalysisTemplatePath));
                // The setter does no checking itself. Validation runs only when bound UI re-reads
                // the validity property in response to this notification.
                RaisePropertyChanged(nameof(AnalysisTemplatePathValid));
            }
        }

        public string ReportTemplatePath
        {
            get => _reportTemplatePath;
            set
            {
                if (_reportTemplatePath == value)
                    return;

                _reportTemplatePath = value;
                RaisePropertyChanged(nameof(ReportTemplatePath));
                RaisePropertyChanged(nameof(ReportTemplatePathValid));
            }
        }

        public string ControlChartPath
        {
            get => _controlChartPath;
            set
            {
                if (_controlChartPath == value)
                    return;

                _controlChartPath = value;
                RaisePropertyChanged(nameof(ControlChartPath));
                RaisePropertyChanged(nameof(ControlChartPathValid));
            }
        }

        public string DefaultAnalysisPath
        {
            get => _defaultAnalysisPath;
            set
            {
                // Unlike the path setters, there is no equality check, so every assignment raises
                // a notification even when the value is the same.
                _defaultAnalysisPath = value;
                RaisePropertyChanged(nameof(DefaultAnalysisPath));
            }
        }

        public string DefaultReportPath
        {
            get => _defaultReportPath;
            set
            {
                _defaultReportPath = value;
                RaisePropertyChanged(nameof(DefaultReportPath));
            }
        }

        public string DefaultControlPath
        {
            get => _defaultControlPath;
            set
            {
                _defaultControlPath = value;
                RaisePropertyChanged(nameof(DefaultControlPath));
            }
        }

        public virtual bool EnableAnalysisTemplate
        {
            get => _enableAnalysisTemplate;
            set
            {
                // Raises a notification on every assignment. Being virtual, a subclass can change
                // what enabling means.
                _enableAnalysisTemplate = value;
                RaisePropertyChanged(nameof(EnableAnalysisTemplate));
            }
        }

        public virtual bool EnableReportTemplate
        {
            get => _enableReportTemplate;
            set
            {
                _enableReportTemplate = value;
                RaisePropertyChanged(nameof(EnableReportTemplate));
            }
        }

        public virtual bool EnableControlChart
        {
            get => _enableControlChart;
            set
            {
                _enableControlChart = value;
                RaisePropertyChanged(nameof(EnableControlChart));
            }
        }

        #endregion

        #region IAnalysisAndReportingSelectionsUI Members

        /// <summary>
        /// True if any one of the three checks fails. With all options off it is false whatever the
        /// paths hold.
        /// </summary>
        public bool AnyErrors => !AnalysisTemplatePathValid || !ReportTemplatePathValid || !ControlChartPathValid;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads "option off, or (file exists and
        /// extension matches)". File.Exists runs first, so GetExtension only sees paths of existing
        /// files. Example: with the option on, an existing "c:\a\b.taant" gives ".taant" and is
        /// valid.
        /// </summary>
        public bool AnalysisTemplatePathValid => !ApplyAnalysisTemplate || File.Exists(AnalysisTemplatePath) && Path.GetExtension(AnalysisTemplatePath).Contains(analysisExt);

        public bool ReportTemplatePathValid => !ApplyReportTemplate || File.Exists(ReportTemplatePath) && Path.GetExtension(ReportTemplatePath).Contains(reportExt);

        public bool ControlChartPathValid => !SendResultsToControlChart || File.Exists(ControlChartPath) && Path.GetExtension(ControlChartPath).Contains(controlChartExt);

        #endregion
    }
}
