using DevExpress.XtraReports.Parameters;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Processing;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	using DevExpress.XtraReports.UI;

	using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
	using VALNOTEC.BELROTIX.Reports.Parameters;
	using VALNOTEC.BELROTIX.Reports.Processing;

	/// <summary>
	/// Sets the values of Proposal and Estimate Macros (user title definition lines 1-2)
	/// </summary>
	public class UserTitleDefinitionReportProcessor : IReportProcessor
	{
		/// <summary>
		/// Gets the order of this processor when processing reports.
		/// </summary>
		public int ProcessingOrder
		{
			// A high order lets it run after the grouping processor at 10, assuming lower values
			// run first.
			get { return 100; }
		}

		/// <summary>
		/// Processes the specified report.
		/// </summary>
		/// <param name="context">The context.</param>
		public ReportProcessorResult Process(ReportProcessorContext context)
		{
            XtraReport report = context.Report;
            // Create objects to use in gathering data
            UserTitleDefinitionDataProvider data = new UserTitleDefinitionDataProvider();
			UserTitleDefinitionMacroProvider provider = new UserTitleDefinitionMacroProvider();

            var runTimeData = DataUtils.GetRunTimeData(report);

            // Without runtime data the macro text is left unexpanded in the parameters.
            if (runTimeData == null)
            {
                return context.OK();
            }

            // Use the first group data as our source
            var source = runTimeData.Data[0];
            // Only the first group's row supplies the company name. If the field is absent or has
            // no value, the macro resolves to empty.
            this.AddSourceValue(source, "CompanyName", "Company Name", data);
            // The variable names, with spaces, are the macro keys the title text must use.
            data.AddData("Report Name", report.DisplayName);
            this.ProcessUserTitleDefinition(report, data, provider, ReportParameterNames.UserTitleDefinition1);
            this.ProcessUserTitleDefinition(report, data, provider, ReportParameterNames.UserTitleDefinition2);

			// Everything's ok!
			return context.OK();
		}

		/// <summary>
		/// Processes the user title definition.
		/// </summary>
		/// <param name="report">The report.</param>
		/// <param name="data">The data.</param>
		/// <param name="macroProvider">The macro provider.</param>
		/// <param name="name">The name.</param>
		private void ProcessUserTitleDefinition(XtraReport report, UserTitleDefinitionDataProvider data, UserTitleDefinitionMacroProvider macroProvider, string name)
        {
            // Get the parameter to set
            DevExpress.Data.IParameter parameter = ParameterHelper.GetByName(report.Parameters, name);
            // A report without this parameter is skipped silently.
            if (parameter == null)
            {
                return;
            }

            // The parameter's value is the expression we need
            string expression = parameter.Value.ToString();
            // The provider is shared between both lines, so the expression must be set before each
            // Format call.
            macroProvider.Expression = expression;

            // Interpolate the value from our datasource
            string value = MacroProcessor.Format(macroProvider, data);
            // This overwrites the macro text, so running the processor twice would expand already
            // expanded text.
            parameter.Value = value;
        }

        /// <summary>
        /// Adds the source value.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="variableName">Name of the variable.</param>
        /// <param name="storage">The storage.</param>
        private void AddSourceValue(RuntimeGroupData source, string fieldName, string variableName, UserTitleDefinitionDataProvider storage)
        {
            DataField field = source.Group.GetField(fieldName);

            if (field != null)
            {
                DataValue value = source.Values[field];
                // Non-values are not stored, and the lookup later gives an empty string for them.
                if (value.IsValue())
                {
                    string text = value.ToText();
                    storage.AddData(variableName, text);
                }
            }
        }
    }
}
