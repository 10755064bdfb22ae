namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	/// <summary>
	/// Interface for the command context.
	/// </summary>
	/// <remarks>
	/// The command context provides details of who requested the command
	/// and resources needed by the command during execution.
	/// </remarks>
	public interface ICommandContext
    {
		/// <summary>
		/// The name a factory uses to pick the command.
		/// </summary>
		string CommandName { get; }

		/// <summary>
		/// Setting an existing key replaces its value.
		/// </summary>
		void SetContextData<TData>(string key, TData value);

		/// <summary>
		/// Reading a missing key or a value of another type throws in CommandContext.
		/// </summary>
		TData GetContextData<TData>(string key);
    }
}
