using System;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
	/// <summary>
	/// A named argument of a command; with a template it is an option, otherwise a positional
	/// value.
	/// </summary>
	public abstract class CommandParameter : IEquatable<CommandParameter>
	{
		public CommandParameter(string name, string displayName, string description, string optionTemplate = null)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentException("Required.", "name");
			}

			if (string.IsNullOrWhiteSpace(description))
			{
				throw new ArgumentException("Required.", "description");
			}

			if (string.IsNullOrWhiteSpace(displayName))
			{
				throw new ArgumentException("Required.", "displayName");
			}

			Name = name;

			Description = description;

			DisplayName = displayName;

			Template = optionTemplate;
		}

		/// <summary>
		/// Name of the parameter.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Display Name (Prompt) for the Parameter.
		/// </summary>
		public string DisplayName { get; private set; }

		/// <summary>
		/// Description of the parameter, used for documentation on console
		/// host.
		/// </summary>
		/// <remarks>
		/// Provides and end-user with a detailed description of the parameter,
		/// when help is called for a particular command.
		/// </remarks>
		public string Description { get; private set; }

		/// <summary>
		/// Option template; for instance given option "--clientId" the
		/// option template would be "clientId".
		/// </summary>
		/// <remarks>
		/// Used by console hosts to identify when applying an argument to
		/// the command.
		/// <para>
		/// When null, the parameter is not an option.
		/// </para>
		/// </remarks>
		public string Template { get; private set; }

		/// <summary>
		/// Assigns the parameter from the context.
		/// </summary>
		/// <param name="context">The command context.</param>
		/// <param name="value">Value to assign.</param>
		public void AssignParameter(ICommandContext context, string value)
		{
            // The hook sees the raw value, before any default is substituted.
            OnBeforeAssignParameterValue(context, value);

             string defaultValue = GetDefaultValueCore(context);

			// The default replaces only a null or empty value; when there is no default, the raw
			// value passes through unchanged.
			string assignedValue = (StringUtils.HasValue(value) == false
                && StringUtils.HasValue(defaultValue)) ? defaultValue : value;


            AssignParameterCore(context, assignedValue);
		}


        /// <summary>
        /// true when no value has been specified for the perameter; false
        /// if value has already been specified.
        /// </summary>
        /// <param name="value">Value specified; may be null.</param>
        /// <returns></returns>
        public virtual bool ShouldRequestValue(string value)
        {
            // Positional parameters always prompt; options prompt only when they need an argument
            // and none was given.
            return IsOption == false || (RequiresArgument && (StringUtils.HasValue(value) == false));
        }

		/// <summary>
		/// true if parameter is supported for the operation; otherwise false.
		/// </summary>
		public bool IsSupported(ICommandContext context)
		{
            return GetIsSupported(context);
        }

        protected virtual bool GetIsSupported(ICommandContext context)
        {
            return true;
        }

		/// <summary>
		/// true when the parameter requres an argument; otherwise false.
		/// </summary>
		public bool RequiresArgument
		{
			get
			{
				// A parameter that is not an option never requires an argument, whatever
				// GetRequiresArgument returns.
				return IsOption && GetRequiresArgument();
			}
		}

        protected virtual bool GetRequiresArgument()
        {
            return true;
        }

		/// <summary>
		/// true when the argument is considered an option; otherwise false.
		/// </summary>
		public bool IsOption
		{
			get
			{
				return GetIsOption();
			}
		}

        /// <summary>
        /// Overrides may treat a parameter as an option even without a template.
        /// </summary>
        protected virtual bool GetIsOption()
        {
            return StringUtils.HasValue(Template);
        }

		/// <summary>
		/// true when the argument is considered secure; otherwise false.
		/// </summary>
		/// <remarks>
		/// Console Hosts may likely display the argument differently when attempting to
		/// request input from a user.
		/// WARNING: The value is not otherwise encrypted.
		/// </remarks>
		public bool IsSecureValue
		{
			get
			{
                return GetIsSecureValue();
			}
		}

        protected virtual bool GetIsSecureValue()
        {
            return false;
        }

		/// <summary>
		/// Returns the default argument value if the parameter does not specify
		/// one; otherwise null.
		/// </summary>
		public string GetDefaultValue(ICommandContext context)
		{
            return GetDefaultValueCore(context);
		}

        /// <summary>
        /// Called twice per assignment path and again for display, so overrides should return the
        /// same value each time.
        /// </summary>
        protected virtual string GetDefaultValueCore(ICommandContext context)
        {
            return null;
        }

        /// <summary>
        /// true when <see cref="GetDefaultValue"/> returns a value; otherwise false.
        /// </summary>
        /// <returns></returns>
        public bool HasDefaultValue(ICommandContext context)
        {
            return StringUtils.HasValue(GetDefaultValueCore(context));
        }

        /// <summary>
        /// Message that provides any security warning for the parameter; null 
        /// when no security warning message exists.
        /// </summary>
        /// <returns></returns>
        public string SecurityWarningMessage
        {
            get
            {
                return GetSecurityWarningMessage();
            }
        }

        protected virtual string GetSecurityWarningMessage()
        {
            return null;
        }

        public bool HasSecurityWarningMessage
        {
            get
            {
               return StringUtils.HasValue(SecurityWarningMessage);
            }
        }

        protected virtual void OnBeforeAssignParameterValue(ICommandContext context, string value)
        {

        }

        protected abstract void AssignParameterCore(ICommandContext context, string value);

        #region Object Overrides

        public override string ToString()
		{
			return Name;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CommandParameter);
		}

		public bool Equals(CommandParameter other)
		{
			// Equality ignores the case of Name, which is how AddParameter detects duplicates.
			return other != null && other.Name.Equals(Name, StringComparison.CurrentCultureIgnoreCase); 
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}

		#endregion
	}
}
