/*
 * Sends a batch of PBS items in one workflow back to the step just before their current one, each
 * with its own reject comment. Rights are checked once for the batch, then every item is looked
 * up, validated and moved on its own. Failures are caught per item and collected with the PBS id
 * and the message. The previous step is found by position, as the step whose position is one less
 * than the current step's. Lock events from auto-lock steps are added to the domain context taken
 * from the dispatcher.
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
    /// <summary>
    /// One reject request: the PBS to move back and the comment stored with the rejection. Neither
    /// value is checked for null here.
    /// </summary>
    public sealed class RejectInnerBatchPBSStepData {

        public RejectInnerBatchPBSStepData(EntityId pbs, StandardText rejectComment) {
            PBS = pbs;
            RejectComment = rejectComment;
        }

        public EntityId PBS { get; }
        public StandardText RejectComment { get; }
    }

    public sealed class BatchRejectPBSWorkflowStepService
                            : IBatchRejectPBSWorkflowStepService {

        #region Properties

        /// <summary>
        /// Service provider used to resolve repositories, the lock service and the dispatcher each
        /// time a batch is processed.
        /// </summary>
        private readonly IServiceProvider provider;

        #endregion Properties

        #region Constructors

        public BatchRejectPBSWorkflowStepService(IServiceProvider provider) {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// A caller lacking both admin status and WorkflowReject access gets an exception for the
        /// whole batch, carrying the batch size, before any item is loaded. After that, each item
        /// succeeds or fails on its own.
        /// </summary>
        public async Task<BatchDomainResult> RejectBatchAsync(RejectInnerBatchPBSStepData[] rejectData, Model.Workflow workflow) {
            if (rejectData == null) {
                throw new ArgumentNullException(nameof(rejectData));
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
            // Being listed among the workflow's admin users or holding WorkflowAdmin access makes
            // the caller an admin. Admins bypass the WorkflowReject check and the step-user check.
            bool userIsAdmin = workflow.AdminUsers.Any(a => a.User == context.UserId) || 
                HasPermission(userRole, FeatureId.WorkflowAdmin);

            if (!userIsAdmin && 
                !HasPermission(userRole, FeatureId.WorkflowReject)) {
                throw new UserCantRejectByPermissionException(rejectData.Length);
            }

            // The context doubles as the event recorder, so lock events end up on the same object
            // that identified the user.
            IDomainEventRecorder recorder = context;

            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach (RejectInnerBatchPBSStepData data in rejectData) {
                try {
                    ProposalBreakdownStructure pbs = await pbsRepository.FindByAsync(data.PBS);
                    if (pbs == null) {
                        throw new PBSNotFoundException(data.PBS);
                    }

                    WorkflowStepAssignment stepAssignment = await assignmentRepository.FindBySourceIdAsync(pbs.Id, WorkflowLinkType.PBS);
                    if (stepAssignment == null) {
                        throw new WorkflowStepAssignmentNotFoundException(pbs.Id);
                    }

                    // The step repository is resolved from the provider again for each item.
                    IWorkflowStepRepository stepRepository = provider.GetService<IWorkflowStepRepository>();
                    WorkflowStep currentStep = await stepRepository.FindByAsync(stepAssignment.CurrentStep);
                    if (currentStep == null) {
                        throw new WorkflowStepNotFoundException(stepAssignment.CurrentStep);
                    }

                    // An item whose current step belongs to a different workflow fails, which
                    // keeps the batch inside the given workflow.
                    if (!currentStep.Workflow.Equals(workflow.Id)) {
                        throw new InvalidOperationException("PBS is not assigned to this workflow");
                    }

                    // The first step has no predecessor, so an item sitting at position 1 lands in
                    // the failed list with this message instead of being rejected.
                    if (currentStep.Position == 1) {
                        throw new InvalidOperationException("Step in position 1 can't be rejected");
                    }

                    WorkflowStepOverride stepOverride = await stepOverrideRepository.FindBySourceAsync(currentStep.Id, pbs.Id, WorkflowLinkType.PBS);

                    // The users named on a per-PBS override win over the step's users. With no
                    // override, or an override whose list is null, the step's own users decide.
                    var users = stepOverride?.AssociatedUsers != null ? stepOverride.AssociatedUsers : currentStep.AssociatedUsers;

                    if (!userIsAdmin) {
                        if (!users.Any(a => a.User == context.UserId)) {
                            throw new UserCantRejectByAssociatedUserException();
                        }
                    }

                    // Example: an item at position 4 goes back to the step at position 3 of the
                    // same workflow. If no step holds position 3, the item fails with 3 in the
                    // exception.
                    WorkflowStep previousStep = await stepRepository.FindByPositionAsync(currentStep.Workflow, currentStep.Position - 1);
                    if (previousStep == null) {
                        throw new WorkflowStepPositionNotFoundException((currentStep.Position - 1));
                    }

                    // The rejection is applied before any lock attempt, so it stands even if
                    // locking fails.
                    stepAssignment.Reject(previousStep.Id, data.RejectComment);

                    // Auto-lock follows the step being returned to. Any error while checking lock
                    // permission or locking is caught and ignored, so the item is still reported
                    // as a success.
                    if (previousStep.AutoLock) {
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

        private DomainContext GetContext() {
            IDomainDispatcher dispatcher = provider.GetService<IDomainDispatcher>();

            return ContextHelpers.GetDomainContext(dispatcher.Context);
        }

        private async Task<SecurityRole> GetUserSecurityRole(EntityId securityRole) {
            ISecurityRoleRepository roleRepository = provider.GetService<ISecurityRoleRepository>();
            return await roleRepository.FindByAsync(securityRole);
        }

        /// <summary>
        /// Grants a feature only when the role has a matching entry whose permission set is Access.
        /// </summary>
        private bool HasPermission(SecurityRole role, FeatureId feature) {
            return role.PermissionsInfo.Any(p => p.Feature == feature &&
                                                p.PermissionSet == PermissionSet.Access);
        }

        #endregion Methods

    }
}
