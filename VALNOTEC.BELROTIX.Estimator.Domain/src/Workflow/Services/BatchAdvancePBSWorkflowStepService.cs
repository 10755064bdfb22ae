/*
 * Moves a batch of PBS items one step along their workflow and reports per-item successes and
 * failures. The caller's rights are settled once: workflow admins and holders of the advance
 * permission may proceed, and anyone else has the whole batch refused. Each item is then traced
 * through its step assignment and current step, checked against that step's users, moved to the
 * next position, and auto-locked if the new step asks for it. All services, the domain context and
 * the user's role come from the injected provider.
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
    public sealed class BatchAdvancePBSWorkflowStepService : IBatchAdvancePBSWorkflowStepService {
        private readonly IServiceProvider provider;

        public BatchAdvancePBSWorkflowStepService(IServiceProvider provider) {
            this.provider = provider ?? throw new ArgumentNullException( nameof( provider ) );
        }

        /// <summary>
        /// Null arguments and a caller lacking both admin and advance rights throw before any item
        /// is touched; after that, an error on one item is recorded for that item alone and the
        /// loop moves on.
        /// </summary>
        public async Task<BatchDomainResult> AdvanceBatchAsync(AdvanceInnerBatchPBSStepData[] advanceData, Model.Workflow workflow) {
            if( advanceData == null ) {
                throw new ArgumentNullException( nameof( advanceData ) );
            }

            if( workflow == null ) {
                throw new ArgumentNullException( nameof( workflow ) );
            }

            var pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
            var assignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();
            var stepOverrideRepository = provider.GetService<IWorkflowStepOverrideRepository>();
            var lockService = provider.GetService<ILockPBSService>();
            var context = GetContext();
            var userRole = await GetUserSecurityRole( context.User.SecurityRoleId );
            // Admin status comes from being listed among the workflow's admin users or from a role
            // granting WorkflowAdmin; it is worked out once, against the workflow passed in.
            var userIsAdmin = workflow.AdminUsers.Any( a => a.User == context.UserId ) || HasPermission( userRole, FeatureId.WorkflowAdmin );

            if( !userIsAdmin && !HasPermission( userRole, FeatureId.WorkflowAdvance ) ) {
                // The exception carries the batch size, since the whole batch is refused at once.
                throw new UserCantAdvanceByPermissionException( advanceData.Length );
            }

            var domainEventRecorder = context as IDomainEventRecorder;
            var success = new List<DomainSuccessResult>();
            var failed = new List<DomainFailResult>();

            foreach( var advance in advanceData ) {
                try {
                    var pbs = await pbsRepository.FindByAsync( advance.PBS );

                    if( pbs == null ) {
                        throw new PBSNotFoundException( advance.PBS );
                    }

                    var stepAssignment = await assignmentRepository.FindBySourceIdAsync( pbs.Id, WorkflowLinkType.PBS );

                    if( stepAssignment == null ) {
                        throw new WorkflowStepAssignmentNotFoundException( pbs.Id );
                    }

                    var stepRepository = provider.GetService<IWorkflowStepRepository>();
                    var currentStep = await stepRepository.FindByAsync( stepAssignment.CurrentStep );

                    if( currentStep == null ) {
                        throw new WorkflowStepNotFoundException( stepAssignment.CurrentStep );
                    }

                    var stepOverride = await stepOverrideRepository.FindBySourceAsync( currentStep.Id, pbs.Id, WorkflowLinkType.PBS );
                    // An override for this step and PBS replaces the step's user list only when
                    // its own list is non-null; otherwise the step's associated users apply.
                    var associatedUsers = stepOverride?.AssociatedUsers != null ? stepOverride.AssociatedUsers : currentStep.AssociatedUsers;

                    // Admin rights count only when the item's current step belongs to the workflow
                    // passed in; for an item in another workflow even an admin must be an
                    // associated user.
                    var isAdminForStep = userIsAdmin && currentStep.Workflow.Equals( workflow.Id );

                    if( !isAdminForStep ) {
                        if( !associatedUsers.Any( a => a.User == context.UserId ) ) {
                            throw new UserCantAdvanceByAssociatedUserException();
                        }
                    }

                    // The next step sits at the following position in the same workflow, e.g.
                    // position 3 moves to 4; from the last step there is none, so the item fails.
                    var nextStep = await stepRepository.FindByPositionAsync( currentStep.Workflow, currentStep.Position + 1 );

                    if( nextStep == null ) {
                        throw new WorkflowStepPositionNotFoundException( currentStep.Position + 1 );
                    }

                    // The assignment is moved before any auto-lock attempt, so a lock failure
                    // below leaves it advanced.
                    stepAssignment.Advance( nextStep.Id, advance.AdvanceComment );

                    if( nextStep.AutoLock ) {
                        var businessError = string.Empty;

                        // A missing lock permission and any lock-service error are both caught
                        // here, so the item is still updated and reported as a success.
                        try {
                            if( !HasPermission( userRole, FeatureId.ProposalBreakdownStructureLock ) ) {
                                throw new Exception( "This item is still unlocked and editable.To use Auto-lock in a Workflow step, your role needs permission to lock PBS." );
                            }

                            var lockServiceResult = await lockService.LockAsync( pbs );

                            foreach( var domainEvent in lockServiceResult.GetEvents() ) {
                                domainEventRecorder.Record( domainEvent );
                            }
                        }
                        catch( Exception exception ) {
                            businessError = exception.Message;
                        }
                    }

                    assignmentRepository.Update( stepAssignment );

                    success.Add( new DomainSuccessResult( stepAssignment, null ) );
                }
                catch( Exception exception ) {
                    // Each failure, including not-found cases and step-user checks, is reported
                    // with the PBS id and the exception message.
                    failed.Add( new DomainFailResult( advance.PBS, exception.Message ) );
                }
            }

            return new BatchDomainResult() {
                Success = success,
                Failed = failed
            };
        }

        private DomainContext GetContext() => provider.GetService<IDomainDispatcher>().Context.GetDomainContext();

        private async Task<SecurityRole> GetUserSecurityRole(EntityId securityRole) {
            var repository = provider.GetService<ISecurityRoleRepository>();
            var role = await repository.FindByAsync( securityRole );

            return role;
        }

        /// <summary>
        /// A feature counts only when some entry names it with the Access permission set; entries
        /// for it with any other set don't grant it.
        /// </summary>
        private bool HasPermission(SecurityRole role, FeatureId feature) => role.PermissionsInfo.Any( p => ( p.Feature == feature ) && ( p.PermissionSet == PermissionSet.Access ) );
    }
}
