/*
 * Builds a report's DevExpress parameter list from its model's parameter definitions. Configure
 * first builds one shared context from the report's object data sources and a data context made
 * with the settings. It then turns each definition into a Parameter, setting its type, default
 * value, named configurator and visibility in that order. Finally it replaces the report's whole
 * parameter collection with the new list.
 */
namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    using ObjectDataSource = DevExpress.DataAccess.ObjectBinding.ObjectDataSource;
    using DevExpress.XtraReports.Parameters;
    using DevExpress.XtraReports.UI;
    using VALNOTEC.BELROTIX.Reports.Data;
    using VALNOTEC.BELROTIX.Reports.Data.Runtime;
    using VALNOTEC.BELROTIX.Reports.Model;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents default implementation of <see cref="IReportParametersConfiguration"/>'
    /// </summary>
    public class DefaultReportParametersConfiguration : IReportParametersConfiguration
    {
        /// <summary>
        /// Looked up by the definition's name; a null result means the parameter gets no extra
        /// configuration.
        /// </summary>
        private readonly IParameterConfiguratorStore store;
        private readonly IDataContextCreator contextCreator;
        /// <summary>
        /// This field and the loader store are not used here; they are handed to the context for
        /// configurators to load data.
        /// </summary>
        private readonly IReportRuntimeDataSourceService dataSourceProvider;
        private readonly IDataLoaderStore dataLoaderStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultReportParametersConfiguration"/> class.
        /// </summary>
        /// <param name="store">A parameter configurator store.</param>
        /// <param name="contextCreator">A data context creator.</param>
        /// <param name="dataSourceProvider">A datasource provider (used for datasource-based parameters).</param>
        /// <param name="dataLoaderStore">A data loader store (used for enumeration-based paramaters).</param>
        public DefaultReportParametersConfiguration(
            IParameterConfiguratorStore store,
            IDataContextCreator contextCreator,
            IReportRuntimeDataSourceService dataSourceProvider,
            IDataLoaderStore dataLoaderStore)
        {
            this.store = store;
            this.contextCreator = contextCreator;
            this.dataSourceProvider = dataSourceProvider;
            this.dataLoaderStore = dataLoaderStore;
        }

        /// <summary>
        /// Configures report parameters.
        /// </summary>
        /// <param name="report">
        ///  A report instance.
        /// </param>
        /// <param name="model">A report model.</param>
        /// <param name="settings">Report custome settings.</param>
        public async Task Configure(XtraReport report, ReportModel model, Dictionary<string, string> settings)
        {
            var definitions = model.GetParameters();
            var parameters = new List<Parameter>();
            // The context is built once, before the loop, so every configurator shares the same
            // data context and any data cached in it.
            var context = this.CreateParameterContext(report, model, settings);

            foreach (var def in definitions)
            {
                var parameter = this.CreateParameter(def);
                await this.ConfigureParameter(parameter, def, context);
                parameters.Add(parameter);
            }

            // The old parameters are cleared only after every definition is configured, so if a
            // configurator throws, the report keeps its previous parameters. Report parameters
            // with no matching definition are dropped.
            report.Parameters.Clear();
            report.Parameters.AddRange(parameters.ToArray());
        }

        private ParameterConfigurationContext CreateParameterContext(XtraReport report, ReportModel model, Dictionary<string, string> settings)
        {
            var sources = GetDataSources(report);
            var context = this.contextCreator.Create(model, settingData: settings);

            return ParameterConfigurationContext.Create(sources, report, model, context, this.dataSourceProvider, this.dataLoaderStore);
        }

        private Parameter CreateParameter(ReportParameterDefinition definition)
        {
            // A required definition gives AllowNull false; an optional one gives true.
            return new Parameter
            {
                Name = definition.Name,
                Description = definition.DisplayName,
                AllowNull = !definition.IsRequired
            };
        }

        private async Task ConfigureParameter(Parameter parameter, ReportParameterDefinition definition, ParameterConfigurationContext context)
        {
            // Enumeration definitions get no type here, so the Parameter keeps its default type
            // unless the configurator sets one.
            if (definition.Type != ReportParamaterValueType.Enumeration)
            {
                parameter.Type = definition.GetRunningType();
            }

            // The default is assigned before the configurator runs, so a configurator can read or
            // replace it.
            if (definition.HasDefaultValue)
            {
                parameter.Value = definition.DefaultValue;
            }

            var configurator = this.store.GetConfigurator(definition.Name);
            if (configurator != null)
            {
                await configurator.Configure(parameter, context);
            }

            // Hiding comes last, so a setting parameter stays hidden even if its configurator set
            // Visible to true.
            if (definition.IsSetting)
            {
                parameter.Visible = false;
            }
        }

        private Dictionary<string, ObjectDataSource> GetDataSources(XtraReport report)
        {
            var result = new Dictionary<string, ObjectDataSource>();
            // Only ObjectDataSource components are collected; other components in the storage are
            // skipped.
            foreach (var dataComponent in report.ComponentStorage)
            {
                var ds = dataComponent as ObjectDataSource;
                if (ds != null)
                {
                    // Of two object data sources with the same name, the one added to the report last is used.
                    result[ds.Name] = ds;
                }
            }

            return result;
        }
    }
}
