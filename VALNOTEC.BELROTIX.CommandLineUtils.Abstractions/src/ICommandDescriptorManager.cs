using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	/// <summary>
	/// Looks up command descriptors by name and lists every available command.
	/// </summary>
	public interface ICommandDescriptorManager
    {
        /// <summary>
        /// Returns the Descriptor for the specified command name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        CommandDescriptor GetDescriptor(string name);

        /// <summary>
        /// Returns the available commands.
        /// </summary>
        IEnumerable<CommandDescriptor> Items { get; }
    }
}
