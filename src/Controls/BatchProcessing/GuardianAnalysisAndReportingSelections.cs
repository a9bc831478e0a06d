using CalroVex.BatchProcessing;
using CalroVex.PublicInterfaces.Guardian;

namespace CalroVex.VelroLio.Controls.BatchProcessing
{
    /// <summary>
    /// Class to deal with Analysis and Reporting Selections on the controls side.
    /// </summary>
    public class GuardianAnalysisAndReportingSelections : AnalysisAndReportingSelections
    {
        private IGuardian _guardian;
        /// <summary>
        /// Constructor for the Guardian child of the GuardianAnalysisAndReportingSelections
        /// </summary>
        /// <param name="guardian">The IGuardian interface from Service</param>
        public GuardianAnalysisAndReportingSelections(IGuardian guardian)
        {
            _guardian = guardian;
            // This subscription keeps the instance reachable from the current user until Dispose
            // removes it.
            _guardian.CurrentUser.SettingChanged += CurrentUser_SettingChanged;
        }
        private void CurrentUser_SettingChanged(object sender, ISettingChangedArgs e)
        {
            // One permission drives both the analysis template and the control chart, so both
            // bindings are told to re-read it.
            if (e.NewSetting.ItemId == SettingConstants.AnalyzeDataSettingGuid)
            {
                RaisePropertyChanged("EnableAnalysisTemplate");
                RaisePropertyChanged("EnableControlChart");
            }
            if (e.NewSetting.ItemId == SettingConstants.GenerateReportFromTemplateSettingGuid)
            {
                RaisePropertyChanged("EnableReportTemplate");
            }
        }

        /// <summary>
        /// OVERRIDE Methods to get the enabled status of the analysis template
        /// </summary>
        public override bool EnableAnalysisTemplate
        {
            get
            {
                // Permission is read live on every get, so a raised PropertyChanged is enough to
                // refresh the binding.
                return _guardian.CurrentUser.IsEnabled(SettingConstants.AnalyzeDataSetting);
            }
            // Enablement comes only from user permissions, so values written here through a
            // binding are dropped.
            set
            {
                //Do nothing no more than just getting the enablement at this point
            }
        }

        /// <summary>
        /// OVERRIDE Methods to get the enabled status of the control chart
        /// </summary>
        public override bool EnableControlChart
        {
            get
            {
                return _guardian.CurrentUser.IsEnabled(SettingConstants.AnalyzeDataSetting);
            }
            set
            {
                //Do nothing no more than just getting the enablement at this point
            }
        }

        /// <summary>
        /// OVERRIDE Methods to get the enabled status of the report template
        /// </summary>
        public override bool EnableReportTemplate
        {
            get
            {
                return _guardian.CurrentUser.IsEnabled(SettingConstants.GenerateReportFromTemplateSetting);
            }
            set
            {
                //Do nothing no more than just getting the enablement at this point
            }
        }

        /// <summary>
        /// OVERRIDE Method to clean up the GuardianAnalysisAndReportingSelections
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribing stops later permission changes from raising events on a disposed
            // instance.
            _guardian.CurrentUser.SettingChanged -= CurrentUser_SettingChanged;
        }
    }
}
