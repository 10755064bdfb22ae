/*
 * Shows locked-proposal permissions from one proposal's side, with one entry per user. Keys are
 * ordered (proposal, user), and lookups pass this proposal as the fixed side and the given user as
 * the target.
 */
#region Using Directives

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;


#endregion

namespace VALNOTEC.ProPricer.Model {
  #region LockedProposalPermissionInfoProposalView

  /// <summary>Represents a collection of proposal and user permissions.</summary>
  public sealed class LockedProposalPermissionInfoProposalView : LockedProposalPermissionInfoView<Proposal, User> {
    #region Construction

    internal LockedProposalPermissionInfoProposalView(Proposal parent) : base(parent) { }

    #endregion

    #region GetKey

    /// <summary>
    /// Keeps the order (proposal, user), so the parent proposal comes first in the key.
    /// </summary>
    protected override (EntityId, EntityId) GetKey(EntityId proposalId, EntityId userId) {
      return (proposalId, userId);
    }
    #endregion

    #region GetPermissionInfoCore

    /// <summary>
    /// The manager takes the proposal first and the user second; overriddenOnly is passed through
    /// unchanged.
    /// </summary>
    protected override LockedProposalPermissionInfo GetPermissionInfoCore(User target, bool overriddenOnly) {
      return manager.GetItem(Parent, target, overriddenOnly);
    }

    #endregion
  }
  #endregion
}
