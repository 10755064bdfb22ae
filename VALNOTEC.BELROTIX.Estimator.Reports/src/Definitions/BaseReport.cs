using System;
using System.ComponentModel;
using System.Drawing.Printing;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Definitions
{
    using DevExpress.XtraReports.UI;

    using VALNOTEC.BELROTIX.Reports.Model;

    /// <summary>
    /// Base for estimator reports. Derived reports supply the model name and their identity.
    /// </summary>
    public class BaseReport : XtraReport, IReportModelNameProvider
    {
        public BaseReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Derived constructors call this to set the internal name and the name shown to users. The
        /// display name feeds the "Report Name" macro.
        /// </summary>
        protected void InitializeReport(string name, string displayName)
        {
            this.Name = name;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// Gets the model's name.
        /// </summary>
        public string ModelName
        {
            get { return this.GetModelName(); }
        }

        protected virtual string GetModelName()
        {
            // The default of an empty string means no model is tied to the report unless a
            // subclass overrides it.
            return string.Empty;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Version = "18.2";
        }
        #endregion
    }
}
