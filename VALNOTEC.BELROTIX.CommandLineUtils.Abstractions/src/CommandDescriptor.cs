/*
 * Describes a command by name and description and keeps its parameter list, refusing any parameter
 * whose name, or option template, is already taken; descriptors compare equal when their names
 * match ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	public abstract class CommandDescriptor : IEquatable<CommandDescriptor>
	{
		private List<CommandParameter> parameters;

		public CommandDescriptor(string name, string description)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("Required.", "name");
			}

			if (string.IsNullOrWhiteSpace(description))
			{
				throw new ArgumentException("Required.", "description");
			}

			this.parameters = new List<CommandParameter>();

			CommandName = name;

			CommandDescription = description;
		}

		public string CommandName { get; private set; }

		public string CommandDescription { get; private set; }

        /// <summary>
        /// Parameters / Arguments for the command.
        /// </summary>
		public IEnumerable<CommandParameter> Parameters
		{
			get
			{
				return parameters;
			}
		}

		public void AddParameter(CommandParameter parameter)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}

			// Contains relies on CommandParameter.Equals, so names that differ only in case, such
			// as "Port" and "port", count as duplicates.
			if(parameters.Contains(parameter))
			{
				throw new ArgumentException("Duplicate parameter.");
			}

            // Only options are compared here, with both templates lowercased, so "ClientId"
            // clashes with "clientid"; non-option parameters are never rejected by template.
            if(parameter.IsOption && Parameters.Any(p => p.IsOption && p.Template?.ToLower() == parameter.Template?.ToLower()))
            {
                throw new ArgumentException("Duplicate template " + parameter.Template + ".");
            }

			parameters.Add(parameter);
		}

		#region Object Overrides

		public override string ToString()
		{
			return CommandName;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CommandDescriptor);
		}

		public bool Equals(CommandDescriptor other)
		{
			// Names are compared with the current culture ignoring case; a null argument, or a
			// non-descriptor passed through the as cast in Equals(object), gives false.
			return other != null && other.CommandName.Equals(CommandName, StringComparison.CurrentCultureIgnoreCase);
		}

		public override int GetHashCode()
		{
			return CommandName.GetHashCode();
		}
		#endregion
	}
}
