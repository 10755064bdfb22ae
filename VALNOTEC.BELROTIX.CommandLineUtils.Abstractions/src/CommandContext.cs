/*
 * Carries a command's name plus a string-keyed store of values that SetContextData fills,
 * replacing any earlier value under the same key, and GetContextData reads back as a requested
 * type.
 */
using System;
using System.Collections.Generic;


namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	public class CommandContext : ICommandContext
	{
		private Dictionary<string, object> contextData;

		public CommandContext(string commandName)
		{
			if (StringUtils.HasValue(commandName) == false)
			{
				throw new ArgumentNullException("commandName");
			}



			CommandName = commandName;

			contextData = new Dictionary<string, object>();
		}

		public void SetContextData<TData>(string key, TData data)
		{
			contextData[key] = data;
		}

		/// <summary>
		/// A missing key throws InvalidOperationException; a type mismatch, such as an int stored
		/// and read as long, or a stored null fails the is test and throws InvalidCastException.
		/// </summary>
		public TData GetContextData<TData>(string key)
		{
			if (contextData.ContainsKey(key) == false)
			{
				throw new InvalidOperationException();
			}

			object data = contextData[key];

			if (data is TData)
			{
				return (TData)data;
			}

			throw new InvalidCastException();
		}

        public virtual void Initialize()
        {
        }

        public string CommandName { get; private set; }
	}
}
