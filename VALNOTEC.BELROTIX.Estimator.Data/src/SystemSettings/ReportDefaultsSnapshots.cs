/*
 * Holds report defaults; the Serializable options type has the same fields as
 * ReportSettingsSnapshot.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.SystemSettings
{
    public sealed class ReportDefaultsSnapshot
    {
        public Guid Id;
        public ReportOptionsSnapshot Settings;
    }

    [Serializable]
    public sealed class ReportOptionsSnapshot
    {
        public string ReportFooter;
        public string[] HeadLines;
    }
}
