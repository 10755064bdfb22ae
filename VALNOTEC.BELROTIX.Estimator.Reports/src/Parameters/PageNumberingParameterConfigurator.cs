/*
 * Fills the PageNumbering report parameter with a fixed list of three numbering choices, keyed by
 * the integers 0 to 2.
 */
using System.Threading.Tasks;

using DevExpress.XtraReports.Parameters;

using VALNOTEC.BELROTIX.Reports.Parameters;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters {

  [ParameterName("PageNumbering")]
  public class PageNumberingParameterConfigurator : IParameterConfigurator {

    public string Name => "PageNumbering";

    public Task Configure(Parameter parameter, ParameterConfigurationContext context) {
      var settings = new StaticListLookUpSettings();
      // PageNumberingReportProcessor parses these integers and casts them to PageNumberingTypes,
      // so renumbering them changes the numbering that gets applied.
      settings.LookUpValues.Add(new LookUpValue(0, "(none)"));
      settings.LookUpValues.Add(new LookUpValue(1, "Page N"));
      settings.LookUpValues.Add(new LookUpValue(2, "Page N of M"));
      parameter.LookUpSettings = settings;
      return Task.CompletedTask;
    }

  }

}
