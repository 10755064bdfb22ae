/*
 * Turns the ResourceGrouping parameter into a multi-select list of string keys drawn from the
 * ResourceFieldList data source, shown by field name and sorted by field position ascending. When
 * no source with that key is registered, the method returns before touching the parameter.
 */
using System.Threading.Tasks;

using DevExpress.Data;
using ObjectDataSource = DevExpress.DataAccess.ObjectBinding.ObjectDataSource;
using DevExpress.XtraReports.Parameters;

using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters {

  [ParameterName("ResourceGrouping")]
  public class ResourceGroupingParameterConfigurator : IParameterConfigurator {

    public string Name => "ResourceGrouping";

    public async Task Configure(Parameter parameter, ParameterConfigurationContext context) {
      var dataSources = context.Sources;
      if (!dataSources.ContainsKey("ResourceFieldList")) { return; }
      ObjectDataSource objectDataSource = dataSources["ResourceFieldList"];
      // The ObjectDataSource from Sources is used only for its Name, and the runtime DataSource
      // bound to the lookup comes from context.GetDataSource.
      DataSource dataSource = await context.GetDataSource(objectDataSource.Name);
      var lookupSettings = new DynamicListLookUpSettings() {
        DataSource = dataSource,
        DisplayMember = "ResourceFieldName",
        ValueMember = "ResourceFieldKey",
        SortMember = "ResourceFieldPosition",
        SortOrder = ColumnSortOrder.Ascending,
      };
      parameter.Type = typeof(string);
      parameter.MultiValue = true;
      parameter.LookUpSettings = lookupSettings;
    }

  }

}
