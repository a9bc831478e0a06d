using System;
using System.Windows;
using System.Windows.Controls;
using CalroVex.BatchProcessing;
using CalroVex.VelroLio.Properties;

namespace CalroVex.VelroLio.Controls.BatchProcessing
{
    /// <summary>
    /// Interaction logic for BatchApplyControl.xaml
    /// </summary>
    public partial class BatchApplyControl : UserControl, IDisposable
    {
        /// <summary>
        /// Constructor to create the BatchApplyControl
        /// </summary>
        /// <param name="applyStyle">A bool for if the control should apply styles to the check boxes</param>
        public BatchApplyControl(bool applyStyle = false)
        {
            // The named check boxes below are only assigned once InitializeComponent has run, so
            // the style code must stay after it.
            InitializeComponent();

            //Should add the appropriate styles to the check boxes since we can access the Style in code behind.
            if (applyStyle)
            {
                // FindResource throws if the key cannot be resolved from this control or its
                // ancestors, so the style must be reachable whenever applyStyle is true.
                AnalysisTemplateCheckBox.Style = FindResource("TaCheckBoxStyle") as Style;
                ResultsTemplateCheckBox.Style = FindResource("TaCheckBoxStyle") as Style;
                ControlTemplateCheckBox.Style = FindResource("TaCheckBoxStyle") as Style;
            }
        }

        /// <summary>
        /// Default contructor for the BatchApplyControl
        /// </summary>
        public BatchApplyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method to for IDisposable to dispose of the BatchApplyControl
        /// </summary>
        public void Dispose()
        {
            // The control disposes its DataContext, so a view model given to it must not be
            // disposed again or shared with another view.
            if (DataContext is IDisposable)
            {
                ((IDisposable)DataContext).Dispose(); //clear out our observeable list of items
            }
        }

        /// <summary>
        /// Method to handle the browse button on AnalaysisTemplate, ReportingTemplate, or ControlChart part of BatchApplyControl control
        /// </summary>
        /// <param name="sender">The button type control that was pressed</param>
        /// <param name="e">The parameters of the event</param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //Initalize a file dialog due to this being a WPF project
            string filter = "";
            string defaultPath = "";

            // These case labels must match the button x:Name values in the XAML. A renamed button
            // matches no case, which leaves the filter empty and stores no path.
            switch (((Control)sender).Name)
            {
                case "AnalysisTemplate":
                    // A Windows Forms filter is display text and a pattern separated by '|', for
                    // example "Analysis Template (*.taant)|*.taant".
                    filter = CommonStrings.AnalysisTemplate + " (*.taant)|*.taant";

                    // Without the UI interface, or with an empty default path, defaultPath stays
                    // "" and the dialog picks its own starting folder.
                    if (DataContext is IAnalysisAndReportingSelectionsUI)
                    {
                        if (!string.IsNullOrEmpty(((IAnalysisAndReportingSelectionsUI)DataContext).DefaultAnalysisPath))
                        {
                            defaultPath = ((IAnalysisAndReportingSelectionsUI)DataContext).DefaultAnalysisPath;
                        }
                    }
                    break;
                case "ReportTemplate":
                    filter = CommonStrings.ReportingTemplate + " (*.tarpt)|*.tarpt";
                    if (DataContext is IAnalysisAndReportingSelectionsUI)
                    {
                        if (!string.IsNullOrEmpty(((IAnalysisAndReportingSelectionsUI)DataContext).DefaultReportPath))
                        {
                            defaultPath = ((IAnalysisAndReportingSelectionsUI)DataContext).DefaultReportPath;
                        }
                    }
                    break;
                case "ControlChart":
                    filter = CommonStrings.ControlChart + " (*.tri)|*.tri";
                    if (DataContext is IAnalysisAndReportingSelectionsUI)
                    {
                        if (!string.IsNullOrEmpty(((IAnalysisAndReportingSelectionsUI)DataContext).DefaultControlPath))
                        {
                            defaultPath = ((IAnalysisAndReportingSelectionsUI)DataContext).DefaultControlPath;
                        }
                    }
                    break;
            }

            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog
            {
                Filter = filter
            };
            if (defaultPath != "")
            {
                fileDialog.InitialDirectory = defaultPath;
            }
            // The path is written only on OK. Cancelling leaves the current path unchanged.
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The path goes to the view model, not the TextBox, and the TextBox shows it
                // through its binding. This cast assumes the DataContext implements
                // IAnalysisAndReportingSelections.
                switch (((Control)sender).Name)
                {
                    case "AnalysisTemplate":
                        ((IAnalysisAndReportingSelections)DataContext).AnalysisTemplatePath = fileDialog.FileName;
                        break;
                    case "ReportTemplate":
                        ((IAnalysisAndReportingSelections)DataContext).ReportTemplatePath = fileDialog.FileName;
                        break;
                    case "ControlChart":
                        ((IAnalysisAndReportingSelections)DataContext).ControlChartPath = fileDialog.FileName;
                        break;
                }
            }
        }

        /// <summary>
        /// Method to return a string of the current selections and their selected path for the batch apply control
        /// </summary>
        /// <returns>A string of the current selections of the batch apply control</returns>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            IAnalysisAndReportingSelectionsUI ui = DataContext as IAnalysisAndReportingSelectionsUI;
            if (ui == null)
            {
                // Without the UI interface there are no Apply flags to read, so a placeholder is
                // returned instead of an empty summary.
                return CommonStrings.Unknown;
            }
            else
            {
                // Only checked selections are listed, one per line. With only the report template
                // checked the result is a single line; with nothing checked it is an empty string.
                if (ui.ApplyAnalysisTemplate)
                {
                    sb.AppendLine(CommonStrings.AnalysisTemplate + ": " + ui.AnalysisTemplatePath);
                }
                if (ui.ApplyReportTemplate)
                {
                    sb.AppendLine(CommonStrings.ReportingTemplate + ": " + ui.ReportTemplatePath);
                }
                if (ui.SendResultsToControlChart)
                {
                    sb.AppendLine(CommonStrings.ControlChart + ": " + ui.ControlChartPath);
                }
            }

            return sb.ToString();
        }

    }
}
