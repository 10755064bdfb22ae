namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	/// <summary>
	/// Interface of a command.
	/// </summary>
	public interface ICommand
    {
		/// <summary>
		/// Runs the command.
		/// </summary>
		/// <returns></returns>
		CommandResult Run(ICommandContext context);
    }
}
