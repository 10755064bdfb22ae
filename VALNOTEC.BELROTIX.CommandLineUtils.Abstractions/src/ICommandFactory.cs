namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
    /// <summary>
    /// Interface used for <see cref="ICommand"/> creator factories.
    /// </summary>
    /// <remarks>
    /// When creating commands via a factory allows the abstraction of 
    /// a cenral command creator; thus allowing a wrapper around the factory
    /// <para>
    /// A wrapper around a factory adds additional contextually sensitive
    /// behaviour such as logging,login,parameter editype prior to execution
    /// etc.
    /// </para>
    /// </remarks>
    public interface ICommandFactory
    {
		/// <summary>
		/// Implementations may return null for an unknown name; CommandInvoker turns that into
		/// CommandNotFoundException.
		/// </summary>
		ICommand Create(string commandName, ICommandContext context);
	}
}
