/*
 * Internal contract that pairs a NeedsChange check with Change, which takes a
 * ProposalCurrencyChangeOperation.
 */
namespace VALNOTEC.ProPricer.Model.Operations
{
    using General;

    internal interface IProposalCurrencyChangeTarget : IBusinessObject
    {
        bool NeedsChange();

        void Change(ProposalCurrencyChangeOperation operation);
    }
}
