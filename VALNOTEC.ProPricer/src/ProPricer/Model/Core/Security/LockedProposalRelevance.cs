/*
 * Three-state internal result; its default zero value is Relevant.
 */
namespace VALNOTEC.ProPricer.Model.Core.Security
{
    internal enum LockedProposalRelevance
    { Relevant, RelevantNoObject, NotRelevant }
}
