namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    using DevExpress.XtraReports.Parameters;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents parameter config object.
    /// </summary>
    public interface IParameterConfigurator
    {
        /// <summary>
        /// Gets parameter name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Configures parameter.
        /// </summary>
        /// <param name="parameter">A parameter instance, use to config.</param>
        /// <param name="context">A parameter config context</param>
        Task Configure(Parameter parameter, ParameterConfigurationContext context);
    }
}
