/*
 * Creates workflow step overrides for tasks, either for one task or for several tasks created
 * together and matched by name. Each override's user ids are checked to exist and not repeat
 * before the WorkflowStepOverride factory builds the entity, which then goes to the repository's
 * CreateAsync. The single-task overload checks each step as it reaches it, so overrides created
 * before a failing one stay created. The multi-task overload resolves names and checks all steps
 * before creating anything, but users are still checked per override inside the loop.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    /// <summary>
    /// One override request: the step is required, while user ids and due date may be null.
    /// </summary>
    public sealed class CreateTaskWorkflowOverride
    {
        public CreateTaskWorkflowOverride(EntityId step, IEnumerable<EntityId> associatedUsers, DateTime? dueDate)
        {
            this.Step = step ?? throw new ArgumentNullException(nameof(step));
            this.AssociatedUsers = associatedUsers;
            this.DueDate = dueDate;
        }

        public EntityId Step { get; }
        public IEnumerable<EntityId> AssociatedUsers { get; }
        public DateTime? DueDate { get; }
    }

    /// <summary>
    /// Groups the overrides of one task identified by name, which is resolved to an id through the
    /// tasksCreated map.
    /// </summary>
    public sealed class CreateMultipleTaskWorkflowOverride
    {
        public CreateMultipleTaskWorkflowOverride(StandardName taskName, CreateTaskWorkflowOverride[] taskStepOverrides)
        {
            TaskName = taskName;
            TaskStepOverrides = taskStepOverrides;
        }

        public StandardName TaskName { get; }
        public CreateTaskWorkflowOverride[] TaskStepOverrides { get; }
    }

    public sealed class CreateBatchTaskWorkflowStepOverrideService : ICreateBatchTaskWorkflowStepOverrideService
    {
        private readonly IServiceProvider provider;
        private readonly IUserCache userCache;

        public CreateBatchTaskWorkflowStepOverrideService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            // The user cache is resolved once here and reused for every user lookup in this
            // instance.
            this.userCache = this.provider.GetService<IUserCache>();
        }

        public async Task CreateBatchAsync(EntityId task, CreateTaskWorkflowOverride[] overrides)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            if (overrides == null) throw new ArgumentNullException(nameof(overrides));
            var overrideRepository = this.provider.GetService<IWorkflowStepOverrideRepository>();
            var stepRepository = this.provider.GetService<IWorkflowStepRepository>();
            foreach (var stepOverride in overrides)
            {
                // A null user list stays null for the factory, so the override records that no
                // users were set; an empty list yields an empty user collection.
                IEnumerable<AssociatedUser> associatedUsers = null;
                if (stepOverride.AssociatedUsers != null)
                {
                    associatedUsers = await ValidateUsersAsync(stepOverride.AssociatedUsers);
                }
                var step = await stepRepository.FindByAsync(stepOverride.Step);
                if (step == null) throw new WorkflowStepNotFoundException(stepOverride.Step);
                var entity = WorkflowStepOverride.Factory.CreateTask(EntityId.NextId(),
                    task, stepOverride.Step, associatedUsers, stepOverride.DueDate);
                await overrideRepository.CreateAsync(entity);
            }
        }

        public async Task CreateBatchAsync(EntityId proposal, IDictionary<StandardName,EntityId> tasksCreated, CreateMultipleTaskWorkflowOverride[] overrides)
        {
            if (proposal == null) throw new ArgumentNullException(nameof(proposal));
            if (tasksCreated == null) throw new ArgumentNullException(nameof(tasksCreated));
            if (overrides == null) throw new ArgumentNullException(nameof(overrides));
            var overrideRepository = this.provider.GetService<IWorkflowStepOverrideRepository>();
            // Resolving names and checking steps before the loop lets a missing name or step fail
            // before any override is created.
            var taskOverrides = this.ResolveTask(tasksCreated, overrides);
            await ValidateSteps(taskOverrides);
            foreach (var taskOverride in taskOverrides)
            {
                var taskId = taskOverride.Key;
                foreach (var stepOverride in taskOverride.Value)
                {
                    // As in the single-task overload, null users reach the factory unchanged, so
                    // the override records that no users were set, not that they were set to none.
                    IEnumerable<AssociatedUser> associatedUsers = null;
                    if (stepOverride.AssociatedUsers != null)
                    {
                        associatedUsers = await ValidateUsersAsync(stepOverride.AssociatedUsers);
                    }
                    var entity = WorkflowStepOverride.Factory.CreateTask(EntityId.NextId(),
                        taskId, stepOverride.Step, associatedUsers, stepOverride.DueDate);
                    await overrideRepository.CreateAsync(entity);
                }
            }
        }

        private IDictionary<EntityId, CreateTaskWorkflowOverride[]> ResolveTask(IDictionary<StandardName, EntityId> tasksCreated, CreateMultipleTaskWorkflowOverride[] overrides)
        {
            var result = new Dictionary<EntityId, CreateTaskWorkflowOverride[]>();
            foreach (var item in overrides)
            {
                // The indexer throws KeyNotFoundException for a name absent from tasksCreated, and
                // Add throws ArgumentException when two entries resolve to the same task id, for
                // example the same name listed twice.
                var task = tasksCreated[item.TaskName];
                result.Add(task, item.TaskStepOverrides);
            }
            return result;
        }

        private async Task ValidateSteps(IDictionary<EntityId,CreateTaskWorkflowOverride[]> taskOverrides)
        {
            var stepRepository = this.provider.GetService<IWorkflowStepRepository>();
            // Distinct makes a step shared by several tasks be looked up only once; steps are only
            // checked for existence.
            var steps = taskOverrides.Values.SelectMany(v => v.Select(o => o.Step)).Distinct();
            foreach(var stepId in steps)
            {
                var step = await stepRepository.FindByAsync(stepId);
                if (step == null) throw new WorkflowStepNotFoundException(stepId);
            }
        }

        private async Task<IEnumerable<AssociatedUser>> ValidateUsersAsync(IEnumerable<EntityId> ids)
        {
            var result = new System.Collections.Generic.List<AssociatedUser>();
            var repository = this.provider.GetService<IUserRepository>();
            foreach (var id in ids)
            {
                // Each id is looked up before the duplicate check, so a repeated id is fetched
                // again before being rejected.
                var user = await repository.FindByIdAsync(id, this.userCache);
                if (user == null) throw new UserNotFoundException(id);
                var item = new AssociatedUser(id);
                // The check relies on AssociatedUser equality; with ids A, B, A the third entry
                // throws after its lookup.
                if (result.Contains(item))
                {
                    throw new System.InvalidOperationException("Associated User can't be repeated");
                }
                result.Add(item);
            }
            return result;
        }
    }
}
