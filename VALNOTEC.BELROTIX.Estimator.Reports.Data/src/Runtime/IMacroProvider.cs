namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    /// <summary>
    /// Supplies values for macros in report text that match Expression.
    /// </summary>
    public interface IMacroProvider
    {
        /// <summary>
        /// A regular expression that matches a variable value.
        /// </summary>
        string Expression { get; }

        /// <summary>
        /// Gets the variable value.
        /// </summary>
        /// <param name="key">The expression that was matched with the Expression regular pattern.</param>
        string GetVariableValue(string key, object source);
    }
}
