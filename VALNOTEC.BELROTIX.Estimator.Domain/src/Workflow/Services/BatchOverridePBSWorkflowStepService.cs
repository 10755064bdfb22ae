/*
 * Moves a batch of PBS items in one workflow to steps chosen by the caller, each with its own
 * override comment. The caller's rights are checked once for the whole batch, then each item is
 * loaded, checked and moved on its own. Repositories, the lock service and the dispatcher are
 * pulled from the injected provider when the method runs. The domain context supplies the current
 * user and also collects any lock events. Each item ends either in the success list with its
 * updated step assignment or in the failed list with its PBS id and the exception message, so one
 * bad item does not stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Services {
    public sealed class BatchOverridePBSWorkflowStepService
                            : IBatchOverridePBSWorkflowStepService {

        #region Properties

        /// <summary>
        /// Service provider from which every repository, the lock service and the dispatcher are
        /// resolved at call time rather than at construction.
        /// </summary>
        private readonly IServiceProvider provider;

        #endregion Properties

        #region Constructors

        public BatchOverridePBSWorkflowStepService(IServiceProvider provider) {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// The batch-level rights check runs before the loop. A caller who is neither a workflow
        /// admin nor holds WorkflowOverride access gets an exception carrying the item count, and
        /// no item is touched. After that point, errors are caught per item.
        /// </summary>
        public async Task<BatchDomainResult> OverrideBatchAsync(OverrideInnerBatchPBSStepData[] overrideData, Model.Workflow workflow) {
            if (overrideData == null) {
                throw new ArgumentNullException(nameof(overrideData));
            }

            if (workflow == null) {
                throw new ArgumentNullException(nameof(workflow));
            }

            IProposalBreakdownStructureRepository pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            IWorkflowStepAssignmentRepository assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
            IWorkflowStepOverrideRepository stepOverrideRepository = provider.GetService<IWorkflowStepOverrideRepository>();

            ILockPBSService lockService = provider.GetService<ILockPBSService>();
            DomainContext context = GetContext();

            SecurityRole userRole = await GetUserSecurityRole(context.User.SecurityRoleId);
            // Admin status comes from being listed among this workflow's admin users or from
            // holding WorkflowAdmin access. Admins skip both the WorkflowOverride check and the
            // per-step user check below.
            bool userIsAdmin = workflow.AdminUsers.Any(a => a.User == context.UserId) ||
                HasPermission(userRole, FeatureId.WorkflowAdmin);

            if (!userIsAdmin && !HasPermission(userRole, FeatureId.WorkflowOverride)) {
                throw new UserCantOverrideByPermissionException(overrideData.Length);
            }

            // Lock events are recorded on the same context object that supplies the user, so they
            // stay with the dispatcher's context.
            IDomainEventRecorder recorder = context;

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (OverrideInnerBatchPBSStepData data in overrideData) {
                try {
                    ProposalBreakdownStructure pbs = await pbsRepository.FindByAsync(data.PBS);
                    if (pbs == null) {
                        throw new PBSNotFoundException(data.PBS);
                    }

                    WorkflowStepAssignment stepAssignment = await assignmentRepository.FindBySourceIdAsync(pbs.Id, WorkflowLinkType.PBS);
                    if (stepAssignment == null) {
                        throw new WorkflowStepAssignmentNotFoundException(pbs.Id);
                    }

                    IWorkflowStepRepository stepRepository = provider.GetService<IWorkflowStepRepository>();
                    WorkflowStep currentStep = await stepRepository.FindByAsync(stepAssignment.CurrentStep);
                    if (currentStep == null) {
                        throw new WorkflowStepNotFoundException(stepAssignment.CurrentStep);
                    }

                    // An item whose current step belongs to another workflow fails, so the batch
                    // only moves items of the given workflow.
                    if (!currentStep.Workflow.Equals(workflow.Id)) {
                        throw new InvalidOperationException("PBS is not assigned to this workflow");
                    }

                    WorkflowStepOverride stepOverride = await stepOverrideRepository.FindBySourceAsync(currentStep.Id, pbs.Id, WorkflowLinkType.PBS);

                    // A per-PBS override that has its own user list replaces the step's users for
                    // the membership check. If there is no override, or its list is null, the
                    // current step's users are used.
                    var users = stepOverride?.AssociatedUsers != null ? stepOverride.AssociatedUsers : currentStep.AssociatedUsers;

                    if (!userIsAdmin) {
                        if (!users.Any(a => a.User == context.UserId)) {
                            throw new UserCantOverrideByAssociatedUserException();
                        }
                    }

                    WorkflowStep nextStep = await stepRepository.FindByAsync(data.NextStep);
                    if (nextStep == null) {
                        throw new WorkflowStepNotFoundException(data.NextStep);
                    }

                    // The target can be any step of the same workflow. No position is checked
                    // here, so an item can move forward or back.
                    if (!nextStep.Workflow.Equals(currentStep.Workflow)) {
                        throw new InvalidOperationException("Next step does not belong to this workflow");
                    }

                    // The assignment changes before the lock attempt, so a failed lock still
                    // leaves the override in place.
                    stepAssignment.Override(nextStep.Id, data.OverrideComment);

                    // Auto-lock follows the target step and is best effort. A missing lock
                    // permission or a failing lock call is caught and dropped, and the item still
                    // counts as a success.
                    if (nextStep.AutoLock) {
                        try {
                            if (!HasPermission(userRole, FeatureId.ProposalBreakdownStructureLock)) {
                                throw new Exception("This item is still unlocked and editable." +
                                "To use Auto-lock in a Workflow step, your role needs permission to lock PBS.");
                            }
                            IDomainEventRecorder lockedPBS = await lockService.LockAsync(pbs);

                            foreach (DomainEvent domainEvent in lockedPBS.GetEvents()) {
                                recorder.Record(domainEvent);
                            }
                        } catch (Exception) {
                        }
                    }

                    assignmentRepository.Update(stepAssignment);

                    success.Add(new DomainSuccessResult(stepAssignment, null));
                } catch (Exception x) {
                    failed.Add(new DomainFailResult(data.PBS, x.Message));
                }
            }

            return new BatchDomainResult {
                Success = success,
                Failed = failed
            };
        }

        /// <summary>
        /// Turns the dispatcher's current context into the domain context that holds the user and
        /// records events.
        /// </summary>
        private DomainContext GetContext() {
            IDomainDispatcher dispatcher = provider.GetService<IDomainDispatcher>();

            return ContextHelpers.GetDomainContext(dispatcher.Context);
        }

        private async Task<SecurityRole> GetUserSecurityRole(EntityId securityRole) {
            ISecurityRoleRepository roleRepository = provider.GetService<ISecurityRoleRepository>();
            return await roleRepository.FindByAsync(securityRole);
        }

        /// <summary>
        /// True only when the role has an entry for this feature whose permission set is Access.
        /// Other permission sets on the same feature do not count.
        /// </summary>
        private bool HasPermission(SecurityRole role, FeatureId feature) {
            return role.PermissionsInfo.Any(p => p.Feature == feature &&
                                                p.PermissionSet == PermissionSet.Access);
        }

        #endregion Methods

    }
}
