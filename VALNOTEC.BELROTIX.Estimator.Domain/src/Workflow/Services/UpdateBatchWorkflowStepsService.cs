/*
 * Replaces every step of a disabled workflow with a submitted batch, committing only when all
 * entries are valid. Each entry is checked against the entries already accepted for a repeated
 * name or position. Its associated users are then looked up and checked for repeats, and a
 * WorkflowStep is built through the model factory. Any exception is recorded as a failure for that
 * entry, and the loop moves on to the next one. If no entry failed, the workflow's existing steps
 * are deleted and the accepted ones created. The result lists the accepted steps and the failures
 * in both cases.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class UpdateBatchWorkflowStepsService : IUpdateBatchWorkflowStepsService
    {
        private readonly IServiceProvider provider;
        /// <summary>
        /// Resolved once when the service is built and handed to every user lookup made by this
        /// instance.
        /// </summary>
        private IUserCache userCache;

        public UpdateBatchWorkflowStepsService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.userCache = this.provider.GetService<IUserCache>();
        }

        public async Task<BatchDomainResult> UpdateBatchAsync(UpdateInnerBatchWorkflowStepData[] steps, Workflow workflow)
        {
            if (steps == null)
            {
                throw new ArgumentNullException(nameof(steps));
            }

            if (workflow == null)
            {
                throw new ArgumentNullException(nameof(workflow));
            }

            // Steps may only be replaced while the workflow's link type is Disabled, and this
            // check runs before any entry is examined.
            if (workflow.LinkType != Data.Workflow.WorkflowLinkType.Disabled)
            {
                throw new Exception("Worklfow needs to be disabled");
            }

            IUserRepository userRepository = this.provider.GetService<IUserRepository>();
            IWorkflowStepRepository stepRepository = this.provider.GetService<IWorkflowStepRepository>();

            // Accepted steps and per-entry failures are gathered side by side so that one bad
            // entry does not hide problems in the others.
            List<WorkflowStep> successSteps = new List<WorkflowStep>();
            List<DomainFailResult> failedSteps = new List<DomainFailResult>();

            foreach (var step in steps)
            {
                try
                {
                    // Names are compared only with entries already accepted and ignore case, so
                    // "Review" followed by "review" fails the second entry; an entry that failed
                    // earlier does not block a later one.
                    if (successSteps.Any(s => s.Name.Value.Equals(step.Name.Value, StringComparison.OrdinalIgnoreCase)))
                    {
                        throw new DuplicatedWorkflowStepException(step.Name);
                    }

                    // Positions follow the same rule, so two entries at position 2 fail the later
                    // one; gaps in the numbering are not checked.
                    if (successSteps.Any(s => s.Position == step.Position))
                    {
                        throw new DuplicatedWorkflowStepPositionException();
                    }

                    IEnumerable<AssociatedUser> users = await ValidateUsersAsync(step.AssociatedUsers, userRepository);
                    // An entry is flagged as the last step when its position equals the batch
                    // size, e.g. with 3 entries only the one at position 3.
                    var stepToUpdate = Model.WorkflowStep.Factory.Create(step.Id, workflow.Id, workflow.Proposal, step.Name, step.Description,
                       step.Position, step.AutoLock, step.DueDate, users, step.Position == steps.Length);

                    successSteps.Add(stepToUpdate);
                }
                catch (Exception ex)
                {
                    // Failures are keyed by the submitted step id and keep the exception message,
                    // including unknown or repeated users.
                    failedSteps.Add(new DomainFailResult(step.Id, ex.Message));
                }
            }

            // All or nothing: a single failed entry leaves the stored steps untouched.
            if (!failedSteps.Any())
            {
                // The existing steps are deleted before the new ones are created, so the workflow
                // ends up holding only the submitted batch.
                var existingSteps = await stepRepository.FindAllAsync(workflow.Id);
                await stepRepository.DeleteAsync(existingSteps);

                foreach (var step in successSteps)
                {
                    stepRepository.Create(step);
                }
            }

            var success = successSteps.Select(s => new DomainSuccessResult(s)).ToList();
            return new BatchDomainResult() { Success = success, Failed = failedSteps };
        }

        /// <summary>
        /// A null list yields no users; an unknown id or an id that appears twice throws, and the
        /// caller records that as the entry's failure.
        /// </summary>
        private async Task<IEnumerable<AssociatedUser>> ValidateUsersAsync(IEnumerable<EntityId> associatedUsers, IUserRepository userRepository)
        {
            List<AssociatedUser> users = new List<AssociatedUser>();

            if (associatedUsers != null)
            {
                foreach (var associatedUser in associatedUsers)
                {
                    User user = await userRepository.FindByIdAsync(associatedUser, userCache);

                    if (user == null)
                        throw new UserNotFoundException(associatedUser);

                    AssociatedUser newAssociatedUser = new AssociatedUser(associatedUser);

                    // Relies on AssociatedUser comparing by user id to find repeats.
                    if (users.Contains(newAssociatedUser))
                        throw new InvalidOperationException("Associated User can't be repeated");

                    users.Add(newAssociatedUser);
                }
            }

            return users;
        }
    }
}
