using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
	using System.Collections.Generic;

	using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
    using VALNOTEC.BELROTIX.Reports.Model;
    using VALNOTEC.BELROTIX.Reports.Parameters;

	/// <summary>
	/// Provider of values of the user title definition expression.
	/// </summary>
	public sealed class UserTitleDefinitionDataProvider
	{
        private readonly Dictionary<string, string> variables;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserTitleDefinitionDataProvider"/> class.
        /// </summary>
        public UserTitleDefinitionDataProvider()
        {
            this.variables = new Dictionary<string, string>();
        }

        /// <summary>
        /// Adds the data.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        public void AddData(string name, string value)
        {
            // Null is stored as empty, and a repeated name overwrites the earlier value.
            this.variables[name] = value ?? string.Empty;
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <param name="name">The name.</param>
        public string GetData(string name)
        {
            string value;
            if (!this.variables.TryGetValue(name, out value))
            {
                // An unknown macro name expands to empty rather than failing.
                return string.Empty;
            }
            return value;
        }
	}

	/// <summary>
	/// Macro provider for the user title definition macro expression.
	/// </summary>
	public sealed class UserTitleDefinitionMacroProvider : IMacroProvider
	{
		/// <summary>
		/// Gets or sets the expression.
		/// </summary>
		public string Expression { get; set; }

        /// <summary>
        /// Gets the variable value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="source">The source.</param>
	    public string GetVariableValue(string key, object source)
        {
	        // Any source that is not this provider yields empty for every key.
	        return (source as UserTitleDefinitionDataProvider)?.GetData(key) ?? string.Empty;
        }
	}
}
