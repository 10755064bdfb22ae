/*
 * Signals an unknown command, with the message "Command <name> not found."
 */
using System;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	public sealed class CommandNotFoundException : Exception
	{
		public CommandNotFoundException(string commandName)
			: base("Command " + commandName + " not found.")
		{

		}
	}
}
