/*
 * Builds a single PBS workflow step override without saving it; the caller must persist the
 * returned instance. The PBS is loaded first and must exist and support estimates. Any given user
 * ids are then loaded one by one and checked for repeats. Only after all checks pass is the
 * override created through the factory with a fresh id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
  /// <summary>
  /// Provides a method to create a new <see cref="WorkflowStepOverride"/>
  /// </summary>
  public sealed class CreatePBSWorkflowStepOverrideService : ICreatePBSWorkflowStepOverrideService
  {
    #region Instance variables
    private readonly IServiceProvider provider;
    #endregion

    #region Constructors
    /// <summary>
    /// Initialize a new instance of <see cref="CreatePBSWorkflowStepOverrideService"/>
    /// </summary>
    /// <param name="provider">The service provider</param>
    public CreatePBSWorkflowStepOverrideService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }
    #endregion

    #region Interface implementation
    /// <inheritdoc/>
    public async Task<WorkflowStepOverride> CreateAsync(EntityId step, EntityId pbsId,
                                                        IEnumerable<EntityId> associatedUsers = null, DateTime? dueDate = null)
    {
      if (step == null)
      {
        throw new ArgumentNullException(nameof(step));
      }

      if (pbsId == null)
      {
        throw new ArgumentNullException(nameof(pbsId));
      }

      IProposalBreakdownStructureRepository repository = provider.GetService<IProposalBreakdownStructureRepository>();
      ProposalBreakdownStructure pbs = await repository.FindByAsync(pbsId);
      if (pbs == null)
      {
        throw new PBSNotFoundException(pbsId);
      }

      // Checked before any user lookup, so a PBS without estimate support fails even when the user
      // ids are invalid.
      if (!pbs.SupportsEstimates)
      {
        throw new InvalidOperationException($"Support Estimates must be enabled to add overrides.");
      }

      // Validate Users exist
      IEnumerable<AssociatedUser> users = null;
      // Null means no users, and the factory receives null. An empty sequence instead yields an
      // empty list, so the two cases reach CreatePBS differently.
      if (associatedUsers != null)
      {
        users = await ValidateUsersAsync(associatedUsers);
      }

      WorkflowStepOverride instance =
        WorkflowStepOverride.Factory.CreatePBS(EntityId.NextId(), pbsId, step, users, dueDate);
      // Not stored here, unlike the batch service, which calls CreateAsync on the override
      // repository.
      return instance;
    }
    #endregion

    #region Privates
    /// <summary>
    /// Passes null where the batch service passes its user cache. It throws UserNotFoundException
    /// for an unknown id and InvalidOperationException for a repeat, such as [u1, u1].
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
