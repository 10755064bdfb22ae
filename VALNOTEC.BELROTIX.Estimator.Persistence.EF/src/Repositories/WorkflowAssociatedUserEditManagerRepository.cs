/*
 * Decides, for a user and a batch of same-typed domain items, whether that user may act on each
 * item under its proposal's workflow, and separately whether a single item is subject to workflow
 * validation at all. Both public methods first resolve the owning proposal by item type, reading
 * stored breakdown elements and tasks and falling back to entities added but not yet saved in the
 * change tracker. Verification then returns early for workflow admins and reads the proposal's
 * link type (PBS or Task). It maps each item to the breakdown element or task holding its workflow
 * assignment and checks the user against that container's current step or a matching step
 * override. Aliases and trips under task linking are instead checked against every task their
 * estimates reference, and the shown code only reads through the shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Reads only; every lookup goes through the context held by the base class, so entities added
    /// earlier in the same unit of work are visible through its change tracker.
    /// </summary>
    public class WorkflowAssociatedUserEditManagerRepository : BaseContextProvider, IWorkflowAssociatedUserEditManagerRepository
    {
        /// <summary>
        /// The context is passed to the base class and reached below through its Context property.
        /// </summary>
        public WorkflowAssociatedUserEditManagerRepository(EstimatorDatabaseContext context) : base(context)
        {}

        /// <summary>
        /// Produces one verification per item, each saying whether the user is associated with the
        /// workflow step that currently governs that item; the batch must share one runtime type
        /// and is resolved against a single proposal.
        /// </summary>
        public async Task<AssociatedUserVerificationCollection> IsAssociatedUserAsync(EntityId user, IEnumerable<AggregateRoot> aggregates)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            if (aggregates == null)
            {
                throw new ArgumentNullException(nameof(aggregates));
            }

            // An empty batch returns an empty collection before any type check or query runs.
            if (!aggregates.Any())
            {
                return new AssociatedUserVerificationCollection(Enumerable.Empty<AssociatedUserVerification>());
            }

            var firstAggregate = aggregates.First();
            // Compares exact runtime types, so two different subclasses of a common base still
            // count as mixed and throw.
            if (aggregates.Any(a => a.GetType() != firstAggregate.GetType()))
            {
                throw new InvalidOperationException("Invalid aggregates");
            }

            // A null result means the helper does not recognise the item's type for workflow
            // purposes.
            var type = WorkflowHelpers.AggregateType.GetType(firstAggregate);

            if (type == null)
            {
                throw new InvalidOperationException("Aggregate type not supported");
            }

            // The proposal is resolved from the first item only, and the whole batch is checked
            // against that proposal's admins and workflow.
            var proposalId = await GetProposalId(firstAggregate, type.Value);
            // Admin status is checked before the workflow link type is read, so an admin gets an
            // all-true result even for a proposal whose workflow is disabled or missing.
            if (await UserIsAdmin(user, proposalId))
            {
                return new AssociatedUserVerificationCollection(aggregates.Select(a => new AssociatedUserVerification(a, user, true)));
            }

            var workflowLinkType = await GetWorkflowLinkType(proposalId);

            // A proposal with no workflow row also reads as Disabled here and is rejected.
            if (workflowLinkType == WorkflowLinkType.Disabled)
            {
                throw new InvalidOperationException();
            }

            List<AssociatedUserVerification> verifications = new List<AssociatedUserVerification>();
            // Aliases and trips under task linking are routed to their own checks before
            // GetContainers, which has no Alias or Trip branch for non-PBS linking and would throw
            // "Type not supported" for them.
            if (workflowLinkType == WorkflowLinkType.Task && type == WorkflowAggregateType.Alias)
            {
                verifications = await GetTaskAliasVerifications(aggregates, user);
            }
            else if (workflowLinkType == WorkflowLinkType.Task && type == WorkflowAggregateType.Trip)
            {
                verifications = await GetTaskTravelsVerifications(aggregates, user);
            }
            else
            {
                // GetContainers returns deferred Select sequences; the ToList calls below
                // enumerate them, and that is when container lookups that depend on loaded tasks
                // actually run.
                var infos = await GetContainers(aggregates, type.Value, workflowLinkType);

                if (workflowLinkType == WorkflowLinkType.PBS)
                {
                    verifications = await GetPBSVerifications(infos.ToList(), user);
                }
                else
                {
                    verifications = await GetTaskVerifications(infos.ToList(), user);
                }
            }

            return new AssociatedUserVerificationCollection(verifications);
        }

        /// <summary>
        /// Pairs an item with the id of the breakdown element or task whose workflow assignment
        /// decides it, so the verification methods can query by container and still report per
        /// item.
        /// </summary>
        private sealed class AggregateInfo
        {
            public AggregateRoot Aggregate { get; set; }

            public EntityId Container { get; set; }
        }

        /// <summary>
        /// Answers whether an edit of this single item goes through workflow validation; every
        /// early return below yields false and only an item passing all of them yields true.
        /// </summary>
        public async Task<bool> HasWorkflowValidationAsync(AggregateRoot aggregate, EditAction action)
        {
            if (aggregate == null)
            {
                throw new ArgumentNullException(nameof(aggregate));
            }
            var type = WorkflowHelpers.AggregateType.GetType(aggregate);

            if (type == null)
            {
                throw new InvalidOperationException("Aggregate type not supported");
            }
            // A null proposal id comes back when neither the database nor the change tracker holds
            // the referenced breakdown element or task.
            var proposalId = await this.GetProposalId(aggregate, type.Value);            

            if (proposalId == null)
            {
                return false;
            }

            // A proposal that is still only Added in the change tracker is treated as having no
            // validation, and the method returns before the workflow query.
            if(Context.ChangeTracker.Entries<ProposalData>().Any(e => e.State == EntityState.Added && e.Entity.Id == proposalId.Value))
            {
                return false;
            }

            // A proposal with no workflow row and one whose link type is Disabled are handled
            // alike.
            var workflow = await Context.WorkflowSet.FirstOrDefaultAsync(w => w.ProposalId == proposalId.Value);
            
            if (workflow == null || workflow.LinkType == (int)WorkflowLinkType.Disabled)
            {
                return false;
            }

            // Relies on the declaration order of WorkflowAggregateType: under task linking, any
            // aggregate type that sorts below Task is exempt.
            if (workflow.LinkType == (int)WorkflowLinkType.Task && type < WorkflowAggregateType.Task)
            {
                return false;
            }

            // Under task linking, the types from Task through TaskSOW in enum order are exempt
            // only for deferred post actions; other actions on them still validate.
            if (workflow.LinkType == (int)WorkflowLinkType.Task
            && type >= WorkflowAggregateType.Task && type <= WorkflowAggregateType.TaskSOW
            && action == EditAction.DeferredPostAction)
            {
                return false;
            }

            // The cast is reached only when the type is LockEntity, because && short-circuits;
            // under task linking a lock rooted at a breakdown element is exempt.
            if (workflow.LinkType == (int)WorkflowLinkType.Task
            && type == WorkflowAggregateType.LockEntity && ((EntityLock)aggregate).Root.Type == LockAggregateType.PBS)
            {
                return false;
            }

            // Under PBS linking, a breakdown element validates only when it supports estimates;
            // the cast is guarded by the type check before it.
            if(workflow.LinkType == (int)WorkflowLinkType.PBS 
            && type == WorkflowAggregateType.PBS && !((ProposalBreakdownStructure)aggregate).SupportsEstimates)
            {
                return false;
            } 

            return true;
        }

        /// <summary>
        /// Grants admin in two ways: a security role held by the user that carries Edit on the
        /// WorkflowAdmin feature applies to every proposal, while an entry in the workflow admin
        /// set applies only to proposals whose workflow lists that user among its admins.
        /// </summary>
        private async Task<bool> UserIsAdmin(EntityId user, EntityId proposalId)
        {
            // Both conditions must hold on the same role; holding the feature with a different
            // permission set, or the permission on a role the user lacks, does not count.
            var securityAdminRole = await this.Context.SecurityRoleSet.FirstOrDefaultAsync(s => s.UserData.Any(u => u.Id == user.Value) && s.Permissions.Any(
                p => p.Feature == FeatureId.WorkflowAdmin && p.PermissionSet == PermissionSet.Edit));

            if (securityAdminRole != null)
            {
                return true;
            }

            // This first lookup only establishes that the user appears as a workflow admin
            // somewhere; the next query ties it to this proposal.
            var workflowAdmin = await this.Context.WorkflowAdminSet.FirstOrDefaultAsync(a => user.Value == a.UserId);

            if (workflowAdmin != null)
            {
                // Matches on the found admin's UserId, which equals the requested user, so any
                // admin row for this user on this proposal's workflow returns true.
                if (await this.Context.WorkflowSet.AnyAsync(w => w.ProposalId == proposalId.Value && w.WorkflowAdmins.Any(a => a.UserId == workflowAdmin.UserId)))
                {
                    return true;
                }
            }
           
            return false;
        }

        /// <summary>
        /// Resolves an item to its proposal: breakdown elements, tasks, aliases and trips carry the
        /// proposal id directly, while the other types reach it through a breakdown element or task
        /// id, which costs a query.
        /// </summary>
        private async Task<EntityId> GetProposalId(AggregateRoot aggregate, WorkflowAggregateType type)
        {
            // Stays null when a breakdown element or task lookup finds nothing, and callers
            // receive that null.
            EntityId proposalId = null;
            if (type == WorkflowAggregateType.PBS)
            {
                proposalId = ((ProposalBreakdownStructure)aggregate).Proposal;
            }
            else if (type == WorkflowAggregateType.PBSBOE)
            {
                proposalId = await GetProposalIdWithPBSId(((PBSBOE)aggregate).PBS);
            }
            else if (type == WorkflowAggregateType.PBSSOW)
            {
                proposalId = await GetProposalIdWithPBSId(((PBSSOW)aggregate).PBS);
            }
            else if (type == WorkflowAggregateType.PBSBOEAttachment)
            {
                proposalId = await GetProposalIdWithPBSId(((PBSBOEAttachment)aggregate).ProposalBreakdownStructure);
            }
            else if (type == WorkflowAggregateType.PBSSOWAttachment)
            {
                proposalId = await GetProposalIdWithPBSId(((PBSSOWAttachment)aggregate).ProposalBreakdownStructure);
            }
            else if (type == WorkflowAggregateType.Task)
            {
                proposalId = ((Task)aggregate).Proposal;
            }
            else if (type == WorkflowAggregateType.TaskBOE)
            {
                proposalId = await GetProposalIdWithTaskId(((TaskBOE)aggregate).Task);
            }
            else if (type == WorkflowAggregateType.TaskSOW)
            {
                proposalId = await GetProposalIdWithTaskId(((TaskSOW)aggregate).Task);
            }
            else if (type == WorkflowAggregateType.TaskBOEAttachment)
            {
                proposalId = await GetProposalIdWithTaskId(((TaskBOEAttachment)aggregate).Task);
            }
            else if (type == WorkflowAggregateType.TaskSOWAttachment)
            {
                proposalId = await GetProposalIdWithTaskId(((TaskSOWAttachment)aggregate).Task);
            }
            else if (type == WorkflowAggregateType.Alias)
            {
                proposalId = ((ResourceAlias)aggregate).Proposal;
            }
            else if (type == WorkflowAggregateType.Trip)
            {
                proposalId = ((Travel)aggregate).Proposal;
            }
            else if (type == WorkflowAggregateType.Estimate)
            {
                proposalId = await GetProposalIdWithPBSId(((ResourceEstimate)aggregate).ProposalBreakdownStructure);
            }
            else if (type == WorkflowAggregateType.TravelEstimate)
            {
                proposalId = await GetProposalIdWithPBSId(((TravelEstimate)aggregate).ProposalBreakdownStructure);
            }
            else if (type == WorkflowAggregateType.LockEntity)
            {
                var entityLock = (EntityLock)aggregate;
                // A lock's root says whether its source id names a breakdown element or a task;
                // any other root type throws.
                if (entityLock.Root.Type == LockAggregateType.PBS)
                {
                    proposalId = await GetProposalIdWithPBSId(entityLock.Root.Source);
                }
                else if (entityLock.Root.Type == LockAggregateType.Task)
                {
                    proposalId = await GetProposalIdWithTaskId(entityLock.Root.Source);
                }
                else
                {                   
                    throw new InvalidOperationException();
                }
            }
            else if (type == WorkflowAggregateType.WorkflowStepOverride)
            {
                var stepOverride = (WorkflowStepOverride)aggregate;
                // A step override points at a breakdown element when its type is PBS, and at a
                // task otherwise.
                if (stepOverride.Type == WorkflowLinkType.PBS)
                {
                    proposalId = await GetProposalIdWithPBSId(stepOverride.Source);
                }
                else
                {
                    proposalId = await GetProposalIdWithTaskId(stepOverride.Source);
                }
            }
            else
            {
                // A type the helper accepted but that has no branch here throws rather than
                // returning a null proposal.
                throw new InvalidOperationException();
            }

            return proposalId;
        }

        /// <summary>
        /// Looks up the breakdown element in the database first and then among entities Added in
        /// the change tracker, so an element created in the current unit of work still resolves.
        /// </summary>
        private async Task<EntityId> GetProposalIdWithPBSId(EntityId pbsId)
        {
            // SingleOrDefault throws if more than one row has this id; none gives null and moves
            // to the tracker.
            var pbs = await Context.ProposalBreakdownStructureSet.SingleOrDefaultAsync(p => p.Id == pbsId.Value);

            if (pbs == null)
            {
                // Only entries in the Added state are searched; a tracked entity in another state
                // that is not stored does not resolve.
                pbs = this.Context.ChangeTracker.Entries<ProposalBreakdownStructureData>().SingleOrDefault(
                    e => e.State == EntityState.Added && e.Entity.Id == pbsId.Value)?.Entity;
            }
            
            Guid? proposalId = pbs?.ProposalDataId;
            // Example: an element whose ProposalDataId is some Guid G yields an EntityId for G; an
            // element found nowhere yields null.
            return proposalId != null ? (EntityId)proposalId.GetValueOrDefault() : null;
        }

        private async Task<EntityId> GetProposalIdWithTaskId(EntityId taskId)
        {
            // The breakdown element is included because the proposal id is read through it rather
            // than from the task row.
            var task = await Context.TaskSet.Include(t => t.ProposalBreakdownStructure).SingleOrDefaultAsync(t => t.Id == taskId.Value);

            if (task == null)
            {
                // An unsaved task found here resolves only if its ProposalBreakdownStructure
                // navigation is set; otherwise the null-conditional chain below yields null.
                task = this.Context.ChangeTracker.Entries<TaskData>().SingleOrDefault(
                    e => e.State == EntityState.Added && e.Entity.Id == taskId.Value)?.Entity;
            }

            Guid? proposalId = task?.ProposalBreakdownStructure?.ProposalDataId;
            return proposalId != null ? (EntityId)proposalId.GetValueOrDefault() : null;
        }

        private async Task<WorkflowLinkType> GetWorkflowLinkType(EntityId proposalId)
        {
            // Takes the first workflow row for the proposal, the same lookup
            // HasWorkflowValidationAsync uses.
            var workflow = await this.Context.WorkflowSet.FirstOrDefaultAsync(w => w.ProposalId == proposalId.Value);

            // A missing workflow maps to Disabled rather than throwing.
            return (WorkflowLinkType)(workflow?.LinkType ?? (int)WorkflowLinkType.Disabled);
        }

        /// <summary>
        /// Maps each item to the id whose workflow assignment governs it: a breakdown element under
        /// PBS, a task otherwise. Unsupported type and link combinations throw.
        /// </summary>
        private async Task<IEnumerable<AggregateInfo>> GetContainers(IEnumerable<AggregateRoot> aggregates, WorkflowAggregateType type, WorkflowLinkType workflowLinkType)
        {
            // Under PBS linking every result's container is a breakdown element id, either copied
            // from the item or derived through its task.
            if (workflowLinkType == WorkflowLinkType.PBS)
            {
                if (type == WorkflowAggregateType.PBS)
                {
                    // A breakdown element is its own container.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = a.Id,
                    });
                }
                else if (type == WorkflowAggregateType.PBSBOE)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((PBSBOE)a).PBS,
                    });
                }
                else if (type == WorkflowAggregateType.PBSSOW)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((PBSSOW)a).PBS,
                    });
                }
                else if (type == WorkflowAggregateType.PBSBOEAttachment)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((PBSBOEAttachment)a).ProposalBreakdownStructure,
                    });
                }
                else if (type == WorkflowAggregateType.PBSSOWAttachment)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((PBSSOWAttachment)a).ProposalBreakdownStructure,
                    });
                }
                else if (type == WorkflowAggregateType.Task)
                {
                    // A task maps to the breakdown element it belongs to.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((Task)a).ProposalBreakdownStructure,
                    });
                }
                else if (type == WorkflowAggregateType.TaskBOE)
                {
                    // Task BOEs name only their task, so under PBS the task is loaded to reach
                    // its breakdown element. Keyed by item id; duplicate ids in the batch throw.
                    var taskBOEs = aggregates.Select(a => (TaskBOE)a).ToDictionary(a => a.Id);
                    // Duplicates are kept; for example three BOEs where two share task T1 and one
                    // uses T2 give a list of three ids but a lookup of two rows, so the tracker
                    // merge below runs even when every task is stored, and it then adds nothing.
                    var taskIds = taskBOEs.Values.Select(t => t.Task.Value).ToList();

                    // Keyed by task id so each item can find its task's breakdown element in one
                    // lookup.
                    var tasks = await Context.TaskSet.Where(t => taskIds.Contains(t.Id)).ToDictionaryAsync(t => t.Id);

                    // Unsaved tasks are added when some of the requested tasks are not stored.
                    if (tasks.Count < taskIds.Count)
                    {
                        // Rebuilds the dictionary from the stored tasks plus Added tracked tasks
                        // whose ids were requested; stored and unsaved tasks are combined by id.
                        tasks = tasks.Values.Concat(this.Context.ChangeTracker.Entries<TaskData>().Where(
                            e => e.State == EntityState.Added && taskIds.Contains(e.Entity.Id)).Select(e => e.Entity)).ToDictionary(t => t.Id);
                    }

                    // The dictionary lookups run lazily when the caller enumerates the result, and
                    // a task found in neither place throws KeyNotFoundException there.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = (EntityId)tasks[(Guid)taskBOEs[a.Id].Task].ProposalBreakdownStructureId,
                    });
                }
                else if (type == WorkflowAggregateType.TaskSOW)
                {
                    // Same stored-then-tracked task resolution as for task BOEs, keyed by the
                    // SOW's task.
                    var taskSOWs = aggregates.Select(a => (TaskSOW)a).ToDictionary(a => a.Id);
                    var taskIds = taskSOWs.Values.Select(t => t.Task.Value).ToList();

                    var tasks = await Context.TaskSet.Where(t => taskIds.Contains(t.Id)).ToDictionaryAsync(t => t.Id);

                    if (tasks.Count < taskIds.Count)
                    {
                        tasks = tasks.Values.Concat(this.Context.ChangeTracker.Entries<TaskData>().Where(
                            e => e.State == EntityState.Added && taskIds.Contains(e.Entity.Id)).Select(e => e.Entity)).ToDictionary(t => t.Id);
                    }

                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = (EntityId)tasks[(Guid)taskSOWs[a.Id].Task].ProposalBreakdownStructureId,
                    });
                }
                else if (type == WorkflowAggregateType.TaskBOEAttachment)
                {
                    // Same resolution again, with attachments keyed by their own id and resolved
                    // through their task.
                    var taskBOEs = aggregates.Select(a => (TaskBOEAttachment)a).ToDictionary(a => a.Id);
                    var taskIds = taskBOEs.Values.Select(t => t.Task.Value).ToList();

                    var tasks = await Context.TaskSet.Where(t => taskIds.Contains(t.Id)).ToDictionaryAsync(t => t.Id);

                    if (tasks.Count < taskIds.Count)
                    {
                        tasks = tasks.Values.Concat(this.Context.ChangeTracker.Entries<TaskData>().Where(
                            e => e.State == EntityState.Added && taskIds.Contains(e.Entity.Id)).Select(e => e.Entity)).ToDictionary(t => t.Id);
                    }

                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = (EntityId)tasks[(Guid)taskBOEs[a.Id].Task].ProposalBreakdownStructureId,
                    });
                }
                else if (type == WorkflowAggregateType.TaskSOWAttachment)
                {
                    // Same resolution for SOW attachments through their task.
                    var taskSOWs = aggregates.Select(a => (TaskSOWAttachment)a).ToDictionary(a => a.Id);
                    var taskIds = taskSOWs.Values.Select(t => t.Task.Value).ToList();

                    var tasks = await Context.TaskSet.Where(t => taskIds.Contains(t.Id)).ToDictionaryAsync(t => t.Id);

                     if (tasks.Count < taskIds.Count)
                    {
                        tasks = tasks.Values.Concat(this.Context.ChangeTracker.Entries<TaskData>().Where(
                            e => e.State == EntityState.Added && taskIds.Contains(e.Entity.Id)).Select(e => e.Entity)).ToDictionary(t => t.Id);
                    }

                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = (EntityId)tasks[(Guid)taskSOWs[a.Id].Task].ProposalBreakdownStructureId,
                    });
                }
                else if (type == WorkflowAggregateType.Alias)
                {
                    // Aliases, trips, resource estimates and travel estimates carry their
                    // breakdown element directly, so no query is needed.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((ResourceAlias)a).ProposalBreakdownStructure,
                    });
                }
                else if (type == WorkflowAggregateType.Trip)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((Travel)a).ProposalBreakdownStructure,
                    });
                }
                else if (type == WorkflowAggregateType.Estimate)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((ResourceEstimate)a).ProposalBreakdownStructure,
                    });
                }
                else if (type == WorkflowAggregateType.TravelEstimate)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((TravelEstimate)a).ProposalBreakdownStructure,
                    });
                }
                else if (type == WorkflowAggregateType.LockEntity)
                {
                    // Only the first lock's root type picks the branch, and every lock in the
                    // batch is mapped the same way.
                    var entityLock = (EntityLock)aggregates.First();
                    if (entityLock.Root.Type == LockAggregateType.PBS)
                    {
                        // A PBS-rooted lock names its breakdown element, which is used directly as
                        // the container.
                        return aggregates.Select(a => new AggregateInfo
                        {
                            Aggregate = a,
                            Container = ((EntityLock)a).Root.Source
                        });
                    }
                    else
                    {
                        // Any other root is treated as a task id and resolved to that task's
                        // breakdown element, loading stored tasks and then unsaved ones as for the
                        // BOE and SOW types.
                        var locks = aggregates.Select(a => (EntityLock)a).ToDictionary(a => a.Id);
                        var taskIds = locks.Values.Select(t => t.Root.Source.Value).ToList();

                        var tasks = await Context.TaskSet.Where(t => taskIds.Contains(t.Id)).ToDictionaryAsync(t => t.Id);

                        if (tasks.Count < taskIds.Count)
                        {
                            tasks = tasks.Values.Concat(this.Context.ChangeTracker.Entries<TaskData>().Where(
                                e => e.State == EntityState.Added && taskIds.Contains(e.Entity.Id)).Select(e => e.Entity)).ToDictionary(t => t.Id);
                        }

                        // As above, a task id found in neither the database nor the tracker throws
                        // when the result is enumerated.
                        return aggregates.Select(a => new AggregateInfo
                        {
                            Aggregate = a,
                            Container = (EntityId)tasks[locks[a.Id].Root.Source.Value].ProposalBreakdownStructureId,
                        });
                    }
                }
                else if (type == WorkflowAggregateType.WorkflowStepOverride)
                {
                    // Only the first override's type is checked; under PBS an override of type
                    // Task is refused.
                    var stepType = ((WorkflowStepOverride) aggregates.First()).Type;
                    if (stepType == WorkflowLinkType.Task)
                    {
                        throw new InvalidOperationException("Workflow type can't be different to Step Override type");
                    }

                    // The override's source id is used directly as the breakdown element
                    // container.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((WorkflowStepOverride) a).Source
                    });
                }

                // Types with no PBS mapping end here.
                throw new InvalidOperationException("Type not supported");
            }
            else
            {
                // Every link type other than PBS (Task here) uses the task itself as the
                // container.
                if (type == WorkflowAggregateType.Task)
                {
                    // A task is its own container.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = a.Id,
                    });
                }
                else if (type == WorkflowAggregateType.TaskBOE)
                {
                    // BOEs, SOWs, their attachments and the estimate types all name their task
                    // directly, so no query is needed under task linking.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((TaskBOE)a).Task,
                    });
                }
                else if (type == WorkflowAggregateType.TaskSOW)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((TaskSOW)a).Task,
                    });
                }
                else if (type == WorkflowAggregateType.TaskBOEAttachment)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((TaskBOEAttachment)a).Task,
                    });
                }
                else if (type == WorkflowAggregateType.TaskSOWAttachment)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((TaskSOWAttachment)a).Task,
                    });
                }
                else if (type == WorkflowAggregateType.Estimate)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((ResourceEstimate)a).Task,
                    });
                }
                else if (type == WorkflowAggregateType.TravelEstimate)
                {
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((TravelEstimate)a).Task,
                    });
                }
                else if (type == WorkflowAggregateType.LockEntity)
                {
                    // The lock's root source is used directly as the task container.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((EntityLock)a).Root.Source
                    });
                }
                else if (type == WorkflowAggregateType.WorkflowStepOverride)
                {
                    // Under task linking an override of type PBS is refused; only the first item
                    // is checked.
                    var stepType = ((WorkflowStepOverride) aggregates.First()).Type;

                    if (stepType == WorkflowLinkType.PBS)
                    {
                        throw new InvalidOperationException("Workflow type can't be different to Step Override type");
                    }

                    // The override's source id is used directly as the task container.
                    return aggregates.Select(a => new AggregateInfo
                    {
                        Aggregate = a,
                        Container = ((WorkflowStepOverride) a).Source
                    });
                }

                // Under task linking this includes every breakdown-element type; aliases and trips
                // never reach here because IsAssociatedUserAsync routes them elsewhere.
                throw new InvalidOperationException("Type not supported");              
            }
        }

        /// <summary>
        /// For each item, decides association from its breakdown element's current workflow step,
        /// letting a step override with users take precedence; an item whose container has no
        /// assignment counts as validated.
        /// </summary>
        private async Task<List<AssociatedUserVerification>> GetPBSVerifications(List<AggregateInfo> infos, EntityId user)
        {
            // Duplicate containers are harmless here; they only repeat a value inside the Contains
            // filter.
            var containers = infos.Select(i => i.Container.Value).ToArray();

            // Current step and its associated users are loaded eagerly because they are read after
            // the query; a second assignment for the same source id would make ToDictionaryAsync
            // throw.
            var assignments = await Context.WorkflowStepPBSAssignmentSet.Include(a => a.CurrentStep).ThenInclude(s => s.WorkflowStepAssociatedUsers)
                    .Where(a => containers.Contains(a.SourceId)).ToDictionaryAsync(a => a.SourceId);

            // Overrides are loaded for all containers and then filtered in memory to those whose
            // step is the container's current step; overrides for other steps and for containers
            // with no assignment are dropped.
            var overrides = (await Context.WorkflowStepPBSOverrideSet.Include(w => w.WorkflowPBSOverrideAssociatedUsers)
                .Where(w => containers.Contains(w.SourceId)).ToListAsync()).Where(o => 
                {
                    return assignments.TryGetValue(o.SourceId, out WorkflowStepPBSAssignmentData assignment) && o.StepId == assignment.CurrentStepId;
                }).ToDictionary(o => o.SourceId);

            var validations = new List<AssociatedUserVerification>();
            foreach (var aggregate in infos)
            {
                bool onValidation = true;
                // Example: container C at step S with an override for S listing only user U1;
                // asking for U2 gives false even if S itself lists U2, while an override with an
                // empty user list falls back to S's own users.
                if (overrides.TryGetValue(aggregate.Container.Value, out WorkflowStepPBSOverrideData overrideData)
                    && overrideData.WorkflowPBSOverrideAssociatedUsers.Any())
                {
                    onValidation = overrideData.WorkflowPBSOverrideAssociatedUsers.Any(a => a.UserId == user.Value);
                }
                else
                {
                    // With no matching override and no assignment, the default of true stands.
                    if (assignments.TryGetValue(aggregate.Container.Value, out WorkflowStepPBSAssignmentData assignment))
                    {
                        onValidation = assignment.CurrentStep.WorkflowStepAssociatedUsers.Any(a => a.UserId == user.Value);
                    }
                }

                // Results keep the order of the infos list, which follows the input batch.
                validations.Add(new AssociatedUserVerification(aggregate.Aggregate, user, onValidation));
            }

            return validations;
        }

        /// <summary>
        /// Same decision as GetPBSVerifications, applied to task containers using the task
        /// assignment and task override tables.
        /// </summary>
        private async Task<List<AssociatedUserVerification>> GetTaskVerifications(List<AggregateInfo> infos, EntityId user)
        {
            var containers = infos.Select(i => i.Container.Value).ToArray();

            // A second assignment for the same task would make ToDictionaryAsync throw.
            var assignments = (await Context.WorkflowStepTaskAssignmentSet.Include(a => a.CurrentStep).ThenInclude(s => s.WorkflowStepAssociatedUsers)
                .Where(a => containers.Contains(a.SourceId)).ToDictionaryAsync(a => a.SourceId));

            // Overrides count only when their step is the task's current step, as in the PBS
            // version.
            var overrides = (await Context.WorkflowStepTaskOverrideSet.Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                    .Where(w => containers.Contains(w.SourceId)).ToListAsync()).Where(o => 
              {
                    return assignments.TryGetValue(o.SourceId, out WorkflowStepTaskAssignmentData assignment) && o.StepId == assignment.CurrentStepId;
              }).ToDictionary(o => o.SourceId);

            var validations = new List<AssociatedUserVerification>();
            foreach (var aggregate in infos)
            {
                bool onValidation = true;
                // A populated override decides alone; an empty one falls back to the step's users,
                // and a task with no assignment stays true.
                if (overrides.TryGetValue(aggregate.Container.Value, out WorkflowStepTaskOverrideData overrideData)
                    && overrideData.WorkflowTaskOverrideAssociatedUsers.Any())
                {
                    onValidation = overrideData.WorkflowTaskOverrideAssociatedUsers.Any(a => a.UserId == user.Value);                        
                }
                else
                {
                    if (assignments.TryGetValue(aggregate.Container.Value, out WorkflowStepTaskAssignmentData assignment))
                    {
                        onValidation = assignment.CurrentStep.WorkflowStepAssociatedUsers.Any(a => a.UserId == user.Value);                        
                    }
                }

                validations.Add(new AssociatedUserVerification(aggregate.Aggregate, user, onValidation));
            }

            return validations;
        }

        /// <summary>
        /// Under task linking an alias spans every task its resource estimates belong to, and the
        /// user is associated with the alias only if associated with each of those tasks.
        /// </summary>
        private async Task<List<AssociatedUserVerification>> GetTaskAliasVerifications(IEnumerable<AggregateRoot> aggregates, EntityId user)
        {
            // Keyed by id so results can be matched back to the input items; duplicate ids throw.
            var aggregatesDictionary = aggregates.ToDictionary(a => a.Id.Value);

            // Only stored aliases are read, so an alias not in the database gets no entry and the
            // result can be shorter than the input.
            var aliasList = await Context.ResourceAliasSet.Include(a => a.ResourceEstimates).
                Where(a => aggregatesDictionary.Keys.Contains(a.Id)).
                ToDictionaryAsync(a => a.Id, a => a.ResourceEstimates.Select(e => e.TaskId).ToList());

            // Distinct avoids repeating a task in the assignment and override queries when several
            // estimates or aliases share it.
            var tasks = aliasList.Values.SelectMany(a => a).Distinct().ToList();

            var assignments = (await Context.WorkflowStepTaskAssignmentSet.Include(a => a.CurrentStep).ThenInclude(s => s.WorkflowStepAssociatedUsers)
                    .Where(a => tasks.Contains(a.SourceId)).ToDictionaryAsync(a => a.SourceId));

            // As elsewhere, only overrides on the task's current step are kept.
            var overrides = (await Context.WorkflowStepTaskOverrideSet.Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                    .Where(w => tasks.Contains(w.SourceId)).ToListAsync()).Where(o => 
               {
                    return assignments.TryGetValue(o.SourceId, out WorkflowStepTaskAssignmentData assignment) && o.StepId == assignment.CurrentStepId;
              }).ToDictionary(o => o.SourceId);

            var validations = new List<AssociatedUserVerification>();
            foreach (var resourceAlias in aliasList)
            {
                // An alias with no estimates has no tasks to check and stays true.
                bool onValidationForResource = true;
                foreach (var task in resourceAlias.Value)
                {
                    bool onValidationForTask = true;
                    // Per-task rule: a populated matching override decides, otherwise the current
                    // step's users, otherwise true when the task has no assignment.
                    if (overrides.TryGetValue(task, out WorkflowStepTaskOverrideData overrideData)
                        && overrideData.WorkflowTaskOverrideAssociatedUsers.Any())
                    {
                        onValidationForTask = overrideData.WorkflowTaskOverrideAssociatedUsers.Any(a => a.UserId == user.Value);
                    }
                    else
                    {
                        if (assignments.TryGetValue(task, out WorkflowStepTaskAssignmentData assignment))
                        {
                            onValidationForTask = assignment.CurrentStep.WorkflowStepAssociatedUsers.Any(a => a.UserId == user.Value);
                        }
                    }

                    // Example: estimates on T1 and T2, with the user passing T1 but missing from
                    // T2's override, make the alias false; the loop stops at the first failing
                    // task.
                    if (!onValidationForTask)
                    {
                        onValidationForResource = false;
                        break;
                    }
                }

                validations.Add(new AssociatedUserVerification(aggregatesDictionary[resourceAlias.Key], user, onValidationForResource));
            }

            return validations;
        }

        /// <summary>
        /// Same all-tasks rule as GetTaskAliasVerifications, applied to trips through their travel
        /// estimates.
        /// </summary>
        private async Task<List<AssociatedUserVerification>> GetTaskTravelsVerifications(IEnumerable<AggregateRoot> aggregates, EntityId user)
        {
            var aggregatesDictionary = aggregates.ToDictionary(a => a.Id.Value);

            // Only stored trips are read, so an unsaved trip produces no verification entry.
            var travelList = await Context.TravelSet.Include(a => a.TravelEstimates).
                Where(a => aggregatesDictionary.Keys.Contains(a.Id)).
                ToDictionaryAsync(a => a.Id, a => a.TravelEstimates.Select(e => e.TaskId).ToList());

            var tasks = travelList.Values.SelectMany(a => a).Distinct().ToList();

            var assignments = (await Context.WorkflowStepTaskAssignmentSet.Include(a => a.CurrentStep).ThenInclude(s => s.WorkflowStepAssociatedUsers)
                    .Where(a => tasks.Contains(a.SourceId)).ToDictionaryAsync(a => a.SourceId));

            // Overrides are kept only when on the task's current step.
            var overrides = (await Context.WorkflowStepTaskOverrideSet.Include(w => w.WorkflowTaskOverrideAssociatedUsers)
                    .Where(w => tasks.Contains(w.SourceId)).ToListAsync()).Where(o => 
               {
                    return assignments.TryGetValue(o.SourceId, out WorkflowStepTaskAssignmentData assignment) && o.StepId == assignment.CurrentStepId;
              }).ToDictionary(o => o.SourceId);

            var validations = new List<AssociatedUserVerification>();
            // Each trip passes only when every task referenced by its travel estimates passes; a
            // trip with no estimates stays true.
            foreach (var resourceAlias in travelList)
            {
                bool onValidationForResource = true;
                foreach (var task in resourceAlias.Value)
                {
                    bool onValidationForTask = true;
                    if (overrides.TryGetValue(task, out WorkflowStepTaskOverrideData overrideData)
                        && overrideData.WorkflowTaskOverrideAssociatedUsers.Any())
                    {
                        onValidationForTask = overrideData.WorkflowTaskOverrideAssociatedUsers.Any(a => a.UserId == user.Value);
                    }
                    else
                    {
                        if (assignments.TryGetValue(task, out WorkflowStepTaskAssignmentData assignment))
                        {
                            onValidationForTask = assignment.CurrentStep.WorkflowStepAssociatedUsers.Any(a => a.UserId == user.Value);
                        }
                    }

                    if (!onValidationForTask)
                    {
                        onValidationForResource = false;
                        break;
                    }
                }

                validations.Add(new AssociatedUserVerification(aggregatesDictionary[resourceAlias.Key], user, onValidationForResource));
            }

            return validations;
        }
    }
}
