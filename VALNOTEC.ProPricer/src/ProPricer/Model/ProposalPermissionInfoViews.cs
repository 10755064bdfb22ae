/*
 * Two views of proposal permissions: one is rooted at a proposal and looks up per-user entries,
 * the other is rooted at a user and looks up per-proposal entries. Both call the same manager with
 * the proposal first and the user second, so each view orders its parent and target to fit.
 */
namespace VALNOTEC.ProPricer.Model
{
    using Data;
    using General;

    public sealed class ProposalPermissionInfoProposalView: ProposalPermissionInfoView<Proposal, User>
    {
        internal ProposalPermissionInfoProposalView(Proposal parent): base(parent) { }
        protected override (EntityId proposalId, EntityId UserId) GetKey(EntityId proposalId, EntityId userId) => (proposalId, userId);
        protected override ProposalPermissionInfo GetPermissionInfoCore(User target) => manager.GetItem(Parent, target);
        internal override ProposalPermissionSet GetActualPermissions(User target) => manager.GetActualPermissions(Parent, target);
    }
    
    public sealed class ProposalPermissionInfoUserView: ProposalPermissionInfoView<User, Proposal>
    {
        internal ProposalPermissionInfoUserView(User parent): base(parent) { }
        /// <summary>
        /// Returns the two ids swapped, so ids (A, B) give (B, A).
        /// </summary>
        protected override (EntityId proposalId, EntityId UserId) GetKey(EntityId proposalId, EntityId userId) => (userId, proposalId);
        protected override ProposalPermissionInfo GetPermissionInfoCore(Proposal target) => manager.GetItem(target, Parent);
        internal override ProposalPermissionSet GetActualPermissions(Proposal target) => manager.GetActualPermissions(target, Parent);
    }
}
