/*
 * A proposal template reduced to its Id, name and description.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public sealed class ProposalTemplateSnapshot
    {
        public Guid Id;
        public string Name;
        public string Description;
    }
}
