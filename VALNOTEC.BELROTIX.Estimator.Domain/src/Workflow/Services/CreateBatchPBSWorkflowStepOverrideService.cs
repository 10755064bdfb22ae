/*
 * Creates PBS-level workflow step overrides in batches and hands each one to the override
 * repository as soon as it is built. The first overload attaches every override to one PBS id. For
 * each override it checks the users and then the step before creating it, so a failure partway
 * leaves the earlier overrides already passed to CreateAsync. The second overload maps PBS names
 * to ids and checks all distinct steps before creating anything. Both overloads share
 * ValidateUsersAsync, which rejects missing or repeated users.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
  /// <summary>
  /// Provides a mechanism to create <see cref="WorkflowStepOverride"/>s batches at PBS level
  /// </summary>
  public sealed class CreateBatchPBSWorkflowStepOverrideService : ICreateBatchPBSWorkflowStepOverrideService
  {
    #region Instance variables
    private readonly IServiceProvider provider;
    private readonly IUserCache userCache;
    #endregion

    #region Constructors
    /// <summary>
    /// Initialize a new instance of <see cref="CreateBatchPBSWorkflowStepOverrideService"/>
    /// </summary>
    /// <param name="provider">The service provider</param>
    public CreateBatchPBSWorkflowStepOverrideService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
      // Resolved once here and passed to every user lookup in ValidateUsersAsync, whereas the
      // single-override services pass null.
      userCache = provider.GetService<IUserCache>();
    }
    #endregion

    #region Methods
    /// <inheritdoc/>
    public async Task CreateBatchAsync(EntityId pbs, CreatePBSWorkflowOverride[] overrides)
    {
      if (pbs == null)
      {
        throw new ArgumentNullException(nameof(pbs));
      }

      if (overrides == null)
      {
        throw new ArgumentNullException(nameof(overrides));
      }

      IWorkflowStepRepository stepRepository = provider.GetService<IWorkflowStepRepository>();
      IWorkflowStepOverrideRepository stepOverrideRepository = provider.GetService<IWorkflowStepOverrideRepository>();

      // Finally process the overrides
      foreach (CreatePBSWorkflowOverride stepOverride in overrides)
      {
        // Users stay null when none are given, so CreatePBS receives null here as in the
        // other overload.
        IEnumerable<AssociatedUser> users = null;
        if (stepOverride.AssociatedUsers != null)
        {
          // Users are checked before the step lookup below, so a bad user id is reported ahead of
          // a missing step.
          users = await ValidateUsersAsync(stepOverride.AssociatedUsers);
        }

        // A step that is not found throws before this override is created, but overrides from
        // earlier iterations have already been sent to CreateAsync.
        WorkflowStep step = await stepRepository.FindByAsync(stepOverride.Step);
        if (step == null)
        {
          throw new WorkflowStepNotFoundException(stepOverride.Step);
        }

        WorkflowStepOverride instance =
          WorkflowStepOverride.Factory.CreatePBS(EntityId.NextId(), pbs, stepOverride.Step, users, stepOverride.DueDate);
        await stepOverrideRepository.CreateAsync(instance);
        users = null;
      }
    }

    /// <inheritdoc/>
    public async Task CreateBatchAsync(EntityId proposal, IDictionary<ElementName, EntityId> pbsCreated,
                                  CreateMultiplePBSWorkflowOverride[] overrides)
    {
      if (proposal == null)
      {
        throw new ArgumentNullException(nameof(proposal));
      }

      if (pbsCreated == null)
      {
        throw new ArgumentNullException(nameof(pbsCreated));
      }

      if (overrides == null)
      {
        throw new ArgumentNullException(nameof(overrides));
      }

      IWorkflowStepOverrideRepository stepOverrideRepository = provider.GetService<IWorkflowStepOverrideRepository>();
      // Every name has to resolve before any step or user is checked, so an unknown PBS name fails
      // before any repository write.
      IDictionary<EntityId, CreatePBSWorkflowOverride[]> pbsOverrides = ResolvePBS(pbsCreated, overrides);
      // Runs once over all PBS groups, so a missing step aborts the batch before any override is
      // created.
      await ValidateSteps(pbsOverrides);

      // Finally process the overrides
      foreach (KeyValuePair<EntityId, CreatePBSWorkflowOverride[]> overridePair in pbsOverrides)
      {
        EntityId pbsId = overridePair.Key;
        foreach (CreatePBSWorkflowOverride stepOverride in overridePair.Value)
        {
          // Starts null, so an override with no users passes null to CreatePBS as in the
          // other overload.
          IEnumerable<AssociatedUser> users = null;
          if (stepOverride.AssociatedUsers != null)
          {
            // Unlike steps, users are checked per override inside the loop, so an invalid user can
            // stop the batch after earlier overrides were stored.
            users = await ValidateUsersAsync(stepOverride.AssociatedUsers);
          }
          WorkflowStepOverride instance =
            WorkflowStepOverride.Factory.CreatePBS(EntityId.NextId(), pbsId, stepOverride.Step, users,
                                                   stepOverride.DueDate);
          await stepOverrideRepository.CreateAsync(instance);
        }
      }
    }
    #endregion

    #region Privates
    /// <summary>
    /// Converts name-keyed override groups into id-keyed ones. The dictionary indexer throws if a
    /// PBS name is absent from pbsCreated. Add throws if two groups resolve to the same PBS id.
    /// </summary>
    private IDictionary<EntityId, CreatePBSWorkflowOverride[]>
      ResolvePBS(IDictionary<ElementName, EntityId> pbsCreated, CreateMultiplePBSWorkflowOverride[] overrides)
    {
      Dictionary<EntityId, CreatePBSWorkflowOverride[]> result = new Dictionary<EntityId, CreatePBSWorkflowOverride[]>();
      foreach (CreateMultiplePBSWorkflowOverride dto in overrides)
      {
        EntityId pbsId = pbsCreated[dto.PBSName];
        result.Add(pbsId, dto.PBSStepOverrides);
      }
      return result;
    }
    private async Task ValidateSteps(IDictionary<EntityId, CreatePBSWorkflowOverride[]> pbsOverrides)
    {
      IWorkflowStepRepository stepRepository = provider.GetService<IWorkflowStepRepository>();
      // Flattens and deduplicates step ids so each is looked up once. For example, "A" with steps
      // s1 and s2 plus "B" with s1 gives two lookups: s1 and s2.
      IEnumerable<EntityId> allSteps = pbsOverrides.Values.SelectMany(v => v.Select(o => o.Step)).Distinct();
      // Validate all steps are found first
      foreach (EntityId stepId in allSteps)
      {
        WorkflowStep step = await stepRepository.FindByAsync(stepId);
        if (step == null)
        {
          throw new WorkflowStepNotFoundException(stepId);
        }
      }
    }
    /// <summary>
    /// Loads each id through the user repository and turns it into an AssociatedUser. A missing
    /// user throws UserNotFoundException. A repeat, judged by AssociatedUser equality, throws
    /// InvalidOperationException. For ids [u1, u2, u1], the third id passes the lookup and then
    /// fails the repeat check.
    /// </summary>
    private async Task<IEnumerable<AssociatedUser>> ValidateUsersAsync(IEnumerable<EntityId> ids)
    {
      List<AssociatedUser> result = new List<AssociatedUser>();
      IUserRepository repository = provider.GetService<IUserRepository>();
      foreach (EntityId id in ids)
      {
        User user = await repository.FindByIdAsync(id, userCache);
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
