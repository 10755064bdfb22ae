/*
 * Shows locked-proposal permissions from one user's side, with one entry per proposal. Keys are
 * reversed to (user, proposal), so the parent user comes first in the key.
 */
#region Using Directives

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;


#endregion

namespace VALNOTEC.ProPricer.Model {
  #region LockedProposalPermissionInfoUserView

  /// <summary>Represents a collection of user and proposal permissions.</summary>
  public sealed class LockedProposalPermissionInfoUserView : LockedProposalPermissionInfoView<User, Proposal> {
    #region Construction

    internal LockedProposalPermissionInfoUserView(User parent) : base(parent) { }

    #endregion

    #region GetKey

    /// <summary>
    /// Swaps the ids so the user, which is this view's parent, leads the key.
    /// </summary>
    protected override (EntityId, EntityId) GetKey(EntityId proposalId, EntityId userId) {
      return (userId, proposalId);
    }
    #endregion

    #region GetPermissionInfoCore

    /// <summary>
    /// The manager still takes the proposal first, so the parent user goes second.
    /// </summary>
    protected override LockedProposalPermissionInfo GetPermissionInfoCore(Proposal target, bool overriddenOnly) {
      return manager.GetItem(target, Parent, overriddenOnly);
    }
    #endregion
  }
  #endregion
}
