/*
 * Replaces the associated users on an existing PBS step override and changes the passed instance
 * in place without saving it. The override's source PBS is loaded and must exist and support
 * estimates. New user ids are checked for existence and repeats before UpdateAssociatedUsers is
 * called. A null user list is accepted only when the override already has a due date, in which
 * case the users are set to null.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
  /// <summary>
  /// Provides a mechanism to update <see cref="AssociatedUser"/>s for a PBS <see cref="WorkflowStepOverride"/>
  /// </summary>
  public sealed class UpdatePBSWorkflowStepAssociatedUsersService : IUpdatePBSWorkflowStepAssociatedUsersService
  {
    #region Instance variables
    private readonly IServiceProvider provider;
    #endregion

    #region Constructors
    /// <summary>
    /// Initialize a new instance of <see cref="UpdatePBSWorkflowStepAssociatedUsersService"/>
    /// </summary>
    /// <param name="provider">The service provider</param>
    public UpdatePBSWorkflowStepAssociatedUsersService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }
    #endregion

    #region Interface implementation
    /// <inheritdoc/>
    public async Task UpdateAsync(WorkflowStepOverride stepOverride, IEnumerable<EntityId> associatedUsers)
    {
      if (stepOverride == null)
      {
        throw new ArgumentNullException(nameof(stepOverride));
      }

      // Associated users are mandatory when there isn't already a configured DueDate
      if (associatedUsers == null && !stepOverride.DueDate.HasValue)
      {
        // For example, with DueDate unset and associatedUsers null this throws. With DueDate set,
        // null passes and clears the users. An empty sequence always passes this check.
        throw new InvalidOperationException();
      }

      IProposalBreakdownStructureRepository repository = provider.GetService<IProposalBreakdownStructureRepository>();
      ProposalBreakdownStructure sourceEntity = await repository.FindByAsync(stepOverride.Source);
      if (sourceEntity == null)
      {
        throw new PBSNotFoundException(stepOverride.Source);
      }

      // These PBS checks run after the due-date rule and before any user is loaded, so no partial
      // change is made to the override when they fail.
      if (!sourceEntity.SupportsEstimates)
      {
        throw new InvalidOperationException($"Support Estimates must be enabled to add overrides.");
      }

      // Validation finishes before UpdateAssociatedUsers is called, so a missing or repeated user
      // leaves the override unchanged.
      IEnumerable<AssociatedUser> users = associatedUsers != null ? await ValidateUsersAsync(associatedUsers) : null;
      stepOverride.UpdateAssociatedUsers(users);
    }
    #endregion

    #region Privates
    /// <summary>
    /// Uses a null cache argument for each lookup. For ids [u1, u2, u1], the first two become
    /// AssociatedUsers and the third throws as a repeat.
    /// </summary>
    private async Task<IEnumerable<AssociatedUser>> ValidateUsersAsync(IEnumerable<EntityId> ids)
    {
      List<AssociatedUser> result = new List<AssociatedUser>();
      IUserRepository repository = provider.GetService<IUserRepository>();
      foreach (EntityId id in ids)
      {
        User user = await repository.FindByIdAsync(id, null);
        if (user == null)
        {
          throw new UserNotFoundException(id);
        }

        AssociatedUser associatedUser = new AssociatedUser(id);
        if (result.Contains(associatedUser))
        {
          throw new InvalidOperationException("Associated User can't be repeated");
        }
        result.Add(associatedUser);
      }

      return result;
    }
    #endregion
  }
}
