namespace VALNOTEC.BELROTIX.Reports.Parameters
{
    /// <summary>
    /// Represents a parameter configurator isolated-store, used to provide parameter configurator.
    /// </summary>
    public interface IParameterConfiguratorStore
    {
        /// <summary>
        /// Gets parameter configurator by name.
        /// </summary>
        /// <param name="name">A name of parameter configurator to get.</param>
        /// <returns>
        /// A <see cref="IParameterConfigurator"/> instance. Or null if no parameter configurator with a matched name.
        /// </returns>
        IParameterConfigurator GetConfigurator(string name);
    }
}
