/*
 * Holds a proposal text field definition as a name, an enabled switch and a value string.
 */
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class ProposalTextFieldDefinitionDataBuffer : BODataBuffer
    {
        #region fields

        internal string Name;
        internal bool Enabled;
        internal string Value;

        #endregion

        #region constructor

        ProposalTextFieldDefinitionDataBuffer() {}

        #endregion

    }
}
