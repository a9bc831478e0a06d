// Stand-in for the maker's CalroVex.BatchProcessing assembly: the interfaces of the batch
// analysis and reporting choices.
using System;
using System.ComponentModel;

namespace CalroVex.BatchProcessing
{
    public interface IAnalysisAndReportingSelections
    {
        bool ApplyAnalysisTemplate { get; set; }
        bool ApplyReportTemplate { get; set; }
        bool SendResultsToControlChart { get; set; }
        string AnalysisTemplatePath { get; set; }
        string ReportTemplatePath { get; set; }
        string ControlChartPath { get; set; }
        string DefaultAnalysisPath { get; set; }
        string DefaultReportPath { get; set; }
        string DefaultControlPath { get; set; }
        bool EnableAnalysisTemplate { get; set; }
        bool EnableReportTemplate { get; set; }
        bool EnableControlChart { get; set; }
    }

    public interface IAnalysisAndReportingSelectionsUI : IAnalysisAndReportingSelections, INotifyPropertyChanged, IDisposable
    {
        bool AnyErrors { get; }
        bool AnalysisTemplatePathValid { get; }
        bool ReportTemplatePathValid { get; }
        bool ControlChartPathValid { get; }
    }
}
