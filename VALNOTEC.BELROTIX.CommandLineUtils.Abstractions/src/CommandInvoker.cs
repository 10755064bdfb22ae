/*
 * Asks the factory for the command named in the context, runs it and returns its result, raising
 * CommandNotFoundException when the factory returns null.
 */
using System;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	public sealed class CommandInvoker
	{
		private ICommandFactory commandFactory;

		public CommandInvoker(ICommandFactory commandFactory)
		{
			this.commandFactory = commandFactory ?? throw new ArgumentNullException("commandFactory");
		}

		public CommandResult Invoke(ICommandContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			ICommand command = commandFactory.Create(context.CommandName, context);

			if (command == null)
			{
				throw new CommandNotFoundException(context.CommandName);
			}

			return command.Run(context);
		}
	}
}
