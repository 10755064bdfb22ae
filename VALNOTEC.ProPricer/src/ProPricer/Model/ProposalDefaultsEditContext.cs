namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;

    /// <summary>
    /// The Edit Context for ProposalDefaults.
    /// </summary>
    public sealed class ProposalDefaultsEditContext : BOEditContext<ProposalDefaultsDataBuffer>
    {
        /// <summary>
        /// The flag is one-way: nothing in this class clears it, so it stays true for this
        /// context's lifetime.
        /// </summary>
        internal void SetTextFieldsModified()
        {
            textFieldsModified = true;
        }

        /// <summary>
        /// Gets a value indicating whether any of the major text fields were changed.
        /// </summary>
        /// <value>
        /// <c>true</c> if any of the text fields changed; otherwise, <c>false</c>.
        /// </value>
        internal bool IsTextFieldsModified
        {
            get
            {
                return textFieldsModified;
            }
        }

        /// <summary>
        /// Starts false, so a context without text edits reports unmodified.
        /// </summary>
        private bool textFieldsModified;
    }
}
