/*
 * Moves a batch of tasks, resource aliases and trips from a proposal into a target breakdown
 * structure (PBS), and carries their resource and travel estimates along. MoveAsync checks
 * permissions and tag compatibility before any write. It then moves aliases and trips, then tasks,
 * then repoints estimates, then deletes leftovers. Each entity kind collects its outcome in an
 * InnerResult. Two GuidRelocator instances map every source alias or trip id to its counterpart in
 * the target, and the estimate steps use them to repoint estimates. The outcomes are merged into
 * one BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services {
    public sealed class MoveMultipleElementsService : IMoveMultipleElementsService {
        /// <summary>
        /// Per-kind outcome of a step: entities that ended up in the target, per-entity failures
        /// with their messages, and source entities to delete once estimates have been repointed.
        /// </summary>
        private class InnerResult<T> {
            public InnerResult() {
                Success = new List<T>();
                Failed = new List<InnerFail>();
                Deleted = new List<T>();
            }

            public List<T> Success { get; set; }
            public List<InnerFail> Failed { get; set; }
            public List<T> Deleted { get; set; }
        }

        /// <summary>
        /// Failure record that keeps only the entity id and the exception message, which are later
        /// wrapped as DomainFailResult.
        /// </summary>
        private class InnerFail {
            public readonly EntityId Id;
            public readonly string Exception;

            public InnerFail(EntityId id, string exceptionMessage) {
                Id = id;
                Exception = exceptionMessage;
            }
        }

        private readonly IServiceProvider provider;
        /// <summary>
        /// MoveAsync sets this and the target field at the start of each call, and the copy and
        /// estimate helpers read both, so they hold the values of the call in progress.
        /// </summary>
        private Proposal proposal;
        private ProposalBreakdownStructure target;

        public MoveMultipleElementsService(IServiceProvider provider) {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }
        /// <summary>
        /// Order matters: validation never writes. Aliases and trips are moved before tasks so
        /// their relocators are filled before the estimate steps read them. Deletion runs last,
        /// after estimates have been repointed away from the deleted entities.
        /// </summary>
        public async Task<BatchDomainResult> MoveAsync(MoveElementsInfo info, Func<FeatureId, PermissionSet, bool> permissionResolver = null) {
            if(info == null)
                throw new ArgumentNullException(nameof(info));
            // An empty request is rejected outright rather than returning an empty batch result.
            if(!info.HasTasks && !info.HasAliases && !info.HasTrips)
                throw new InvalidOperationException("At least one element needed.");

            this.proposal = info.Proposal;
            this.target = info.TargetPBS;

            var taskRepository = provider.GetService<ITaskRepository>();
            var aliasRepository = provider.GetService<IResourceAliasRepository>();
            var aliasEstimateRepository = provider.GetService<IResourceEstimateRepository>();
            var travelRepository = provider.GetService<ITravelRepository>();
            var travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();

            var tasksResult = new InnerResult<Model.Task>();
            var aliasesResult = new InnerResult<ResourceAlias>();
            var tripsResult = new InnerResult<Travel>();

            var aliasRelocator = new GuidRelocator();
            var travelRelocator = new GuidRelocator();

            Dictionary<EntityId, ResourceEstimate> aliasEstimates = null;
            Dictionary<EntityId, TravelEstimate> travelEstimates = null;

            // Alias and trip permissions are checked before the estimate queries, so a forbidden
            // request does not touch the repositories.
            if(info.HasAliases)
                EnsureCanMoveAliases(permissionResolver);
            if(info.HasTrips)
                EnsureCanMoveTrips(permissionResolver);

            if(info.HasTasks) {
                // Estimates are loaded by task id before any move. This lets the permission check
                // require estimate rights only when the tasks actually have estimates, and keyed
                // by estimate id so repointed ones can be replaced in place.
                aliasEstimates = (await GetAliasEstimatesAsync(info.Tasks, aliasEstimateRepository)).ToDictionary(e => e.Id);
                travelEstimates = (await GetTravelEstimatesAsync(info.Tasks, travelEstimateRepository)).ToDictionary(e => e.Id);

                EnsureCanMoveTasks(permissionResolver, aliasEstimates.Count > 0, travelEstimates.Count > 0);
                // Tag compatibility is checked before aliases and trips are written, so a failure
                // here leaves nothing changed.
                await EnsureTargetPBSHasCompatibleTagsAsync(info.TargetPBS, info.Tasks, provider);
            }

            if(info.HasAliases) {
                aliasesResult = await MoveAliasesAsync(info.Aliases, info.Tasks, aliasRelocator, aliasRepository, aliasEstimateRepository);
            }

            if(info.HasTrips) {
                tripsResult = await MoveTripsAsync(info.Trips, info.Tasks, travelRelocator, travelRepository, travelEstimateRepository);
            }

            if(info.HasTasks) {
                tasksResult = await MoveTasksAsync(info.Tasks, taskRepository);

                // These run after MoveTasksAsync and read the alias and trip results. Any estimate
                // whose alias or trip was not part of the request is handled here by pulling that
                // alias or trip into the target as well.
                await MoveAliasEstimatesAsync(aliasEstimates, aliasesResult, aliasRepository, aliasEstimateRepository, aliasRelocator);
                await MoveTravelEstiamtesAsync(travelEstimates, tripsResult, travelRepository, travelEstimateRepository, travelRelocator);
            }

            // Deleted holds sources that were mapped onto an equal entity already in the target
            // and are used by no task outside the batch, so their estimates have already been
            // repointed.
            if(aliasesResult.Deleted.Count > 0)
                await aliasRepository.DeleteAsync(aliasesResult.Deleted);
            if(tripsResult.Deleted.Count > 0)
                await travelRepository.DeleteAsync(tripsResult.Deleted);

            // Results are ordered tasks, then aliases, then trips. NotFound is always empty
            // because every element arrives already loaded in the info object.
            return new BatchDomainResult() {
                Success = GenerateSuccessResult(tasksResult.Success, aliasesResult.Success, tripsResult.Success),
                Failed = GenerateFailResult(tasksResult.Failed, aliasesResult.Failed, tripsResult.Failed),
                NotFound = Array.Empty<DomainNotFoundResult>()
            };
        }
        /// <summary>
        /// Moves each task to the target PBS and saves only those whose Move did not throw. A
        /// failing task is reported with its message and does not stop the rest.
        /// </summary>
        private async Task<InnerResult<Model.Task>> MoveTasksAsync(IEnumerable<Model.Task> tasksToMove, ITaskRepository repository) {
            var result = new InnerResult<Model.Task>();
            // When every task already sits in the target, all are reported as successes and
            // nothing is written.
            if(tasksToMove.All(t => t.ProposalBreakdownStructure == target.Id)) {
                result.Success.AddRange(tasksToMove);
                return result;
            }

            foreach(var task in tasksToMove) {
                try {
                    task.Move(target.Id);
                    result.Success.Add(task);
                }
                catch(Exception e) {
                    result.Failed.Add(new InnerFail(task.Id, e.Message));
                }
            }

            await repository.UpdateBatchAsync(result.Success);
            return result;
        }
        /// <summary>
        /// Tasks need edit and delete rights. Estimate rights are asked for only when such
        /// estimates exist, because the &amp;&amp; short-circuits. For example, tasks with alias
        /// estimates but no travel estimates query the resolver for Tasks and ResourceEstimates
        /// only.
        /// </summary>
        private void EnsureCanMoveTasks(Func<FeatureId, PermissionSet, bool> permissionResolver, bool hasAliasEstimates, bool hasTravelEstimates) {
            bool noTasksPermission = !permissionResolver(FeatureId.Tasks, PermissionSet.Edit | PermissionSet.Delete);
            bool noAliasEstimatesPermission = hasAliasEstimates && !permissionResolver(FeatureId.ResourceEstimates, PermissionSet.Add |
                                                                                                                    PermissionSet.Edit |
                                                                                                                    PermissionSet.Delete);
            bool noTravelEstimatesPermission = hasTravelEstimates && !permissionResolver(FeatureId.TravelEstimates, PermissionSet.Add |
                                                                                                                    PermissionSet.Edit |
                                                                                                                    PermissionSet.Delete);
            if(noTasksPermission ||
                noAliasEstimatesPermission ||
                noTravelEstimatesPermission)
                throw new EstimatorActivityForbiddenException();
        }
        /// <summary>
        /// Throws MoveNotSupportedByTagsException when the verify service reports a failure, which
        /// aborts the whole move before anything is written.
        /// </summary>
        private static async Task EnsureTargetPBSHasCompatibleTagsAsync(ProposalBreakdownStructure pbs, IEnumerable<Model.Task> tasks, IServiceProvider provider) {
            var service = provider.GetService<IVerifyCanMoveAllTasksService>();
            var result = await service.VerifyAsync(tasks, pbs);
            if(result.Failed)
                throw new MoveNotSupportedByTagsException();
        }

        /// <summary>
        /// For each alias, the outcome depends on whether the target has an alias with the same
        /// name and whether estimates of tasks outside this batch use it. Used with no match, it is
        /// copied. With a compatible match, it is mapped onto the match. With no match and not
        /// used, it is moved as is.
        /// </summary>
        private async Task<InnerResult<ResourceAlias>> MoveAliasesAsync(IEnumerable<ResourceAlias> aliasesToMove, IEnumerable<Model.Task> tasksToMove, GuidRelocator aliasRelocator, IResourceAliasRepository repository, IResourceEstimateRepository estimateRepository) {
            var aliasesToCopy = new List<ResourceAlias>();
            var result = new InnerResult<ResourceAlias>();
            if(aliasesToMove.All(a => a.ProposalBreakdownStructure == target.Id)) {
                result.Success.AddRange(aliasesToMove); return result;
            }

            foreach(var alias in aliasesToMove) {
                var existingAlias = await repository.FindByNameAsync(target.Id, alias.Name);
                // Used means at least one estimate of this alias belongs to a task not in
                // tasksToMove. Such an alias must stay in the source, so it is copied rather than
                // moved.
                bool aliasIsUsed = (await estimateRepository.FindByAliasAsync(alias.Id)).Any(e => !tasksToMove.Any(t => t.Id == e.Task));
                if(aliasIsUsed && existingAlias == null)
                    aliasesToCopy.Add(alias);
                else if(existingAlias != null) {
                    // A same-named alias with different identity cannot be merged. The throw
                    // leaves this loop before UpdateBatchAsync, so none of this batch's aliases
                    // are saved, and earlier steps are not undone.
                    if(existingAlias.HasEqualIdentity(alias)) {
                        aliasRelocator.Relocate(alias.Id.Value, existingAlias.Id.Value);
                        // A mapped alias is deleted only when nothing outside the batch still
                        // refers to it. Either way it counts as a success, because its estimates
                        // will follow the mapping.
                        if(!aliasIsUsed)
                            result.Deleted.Add(alias);
                        result.Success.Add(alias);
                    } else
                        throw new InvalidOperationException($"Resource '{alias.Name.Value}' already exists in target PBS and is incompatible.");
                }
                else {
                    try {
                        alias.Move(target.Id);
                        result.Success.Add(alias);
                    }
                    catch(Exception e) {
                        result.Failed.Add(new InnerFail(alias.Id, e.Message));
                    }
                }
            }

            // Saves every success, including mapped aliases whose own PBS did not change.
            if(result.Success.Count > 0)
                await repository.UpdateBatchAsync(result.Success);

            // Copies are created after the update, and their relocator entries let
            // MoveAliasEstimatesAsync repoint estimates to the new copies.
            var copyResult = await CopyAliasesAsync(repository, aliasesToCopy, aliasRelocator);
            result.Deleted.AddRange(copyResult.Deleted);
            result.Failed.AddRange(copyResult.Failed);
            result.Success.AddRange(copyResult.Success);

            return result;
        }
        /// <summary>
        /// Shared by the alias step and the estimate step. It creates a copy of each alias in the
        /// target, under the current proposal, with the same name and identity. A failing copy is
        /// recorded and the others still get created.
        /// </summary>
        private async Task<InnerResult<ResourceAlias>> CopyAliasesAsync(IResourceAliasRepository aliasRepository, IEnumerable<ResourceAlias> aliasesToCopy, GuidRelocator aliasRelocator) {
            var result = new InnerResult<ResourceAlias>();
            foreach(var copyAlias in aliasesToCopy) {
                try {
                    // The Guid returned by the one-argument Relocate becomes the copy's id, tying
                    // the source id in the relocator to the new entity.
                    var originalId = aliasRelocator.Relocate(copyAlias.Id.Value);
                    var createdAlias = ResourceAlias.Factory.CopyFrom(copyAlias, new EntityId(originalId), proposal.Id, target.Id, copyAlias.Name, copyAlias.Identity);
                    result.Success.Add(createdAlias);
                }
                catch(Exception e) {
                    result.Failed.Add(new InnerFail(copyAlias.Id, e.Message));
                }
            }
            await aliasRepository.CreateBatchAsync(result.Success);
            return result;
        }
        /// <summary>
        /// Moving aliases can add, edit and delete resources, so all three rights are required
        /// together.
        /// </summary>
        private void EnsureCanMoveAliases(Func<FeatureId, PermissionSet, bool> permissionResolver) {
            if(!permissionResolver(FeatureId.Resources, PermissionSet.Add | PermissionSet.Edit | PermissionSet.Delete))
                throw new EstimatorActivityForbiddenException();
        }

        /// <summary>
        /// Mirrors MoveAliasesAsync for trips, with one difference: compatibility with a same-named
        /// target trip is judged by equal Destination rather than identity.
        /// </summary>
        private async Task<InnerResult<Travel>> MoveTripsAsync(IEnumerable<Travel> tripsToMove, IEnumerable<Model.Task> tasksToMove, GuidRelocator travelRelocator, ITravelRepository repository, ITravelEstimateRepository estimateRepository) {
            var tripsToCopy = new List<Travel>();
            var result = new InnerResult<Travel>();

            if(tripsToMove.All(a => a.ProposalBreakdownStructure == target.Id)) {
                result.Success.AddRange(tripsToMove);
                return result;
            }

            foreach(var travel in tripsToMove) {
                var existingTravel = await repository.FindByNameAsync(target.Id, travel.Name);
                // A trip counts as used when an estimate of a task outside the batch references
                // it. A used trip with no same-named target match is copied instead of moved.
                bool travelIsUsed = (await estimateRepository.FindByTravelAsync(travel.Id)).Any(e => !tasksToMove.Any(t => t.Id == e.Task));
                if(travelIsUsed && existingTravel == null)
                    tripsToCopy.Add(travel);
                else if(existingTravel != null) {
                    // Same name but a different destination aborts this step with an exception,
                    // after the alias step may already have saved its changes.
                    if(existingTravel.Destination == travel.Destination) {
                        travelRelocator.Relocate(travel.Id.Value, existingTravel.Id.Value);
                        if(!travelIsUsed)
                            result.Deleted.Add(travel);
                        result.Success.Add(travel);
                    } else
                        throw new InvalidOperationException($"Travel '{travel.Name.Value}' already exists in target PBS and is incompatible.");
                }
                else {
                    try {
                        travel.Move(target.Id);
                        result.Success.Add(travel);
                    }
                    catch(Exception e) {
                        result.Failed.Add(new InnerFail(travel.Id, e.Message));
                    }
                }
            }

            if(result.Success.Count > 0)
                await repository.UpdateBatchAsync(result.Success);

            var copyResult = await CopyTripsAsync(repository, tripsToCopy, travelRelocator);
            result.Deleted.AddRange(copyResult.Deleted);
            result.Failed.AddRange(copyResult.Failed);
            result.Success.AddRange(copyResult.Success);

            return result;
        }
        /// <summary>
        /// Creates target copies of trips under the current proposal, carrying name, destination,
        /// identity and expenses. The id comes from the travel relocator so estimates can be
        /// repointed to it.
        /// </summary>
        private async Task<InnerResult<Travel>> CopyTripsAsync(ITravelRepository travelRepository, IEnumerable<Travel> tripsToCopy, GuidRelocator travelRelocator) {
            var result = new InnerResult<Travel>();
            foreach(var copyTravel in tripsToCopy) {
                try {
                    var originalId = travelRelocator.Relocate(copyTravel.Id.Value);
                    var createdTravel = Travel.Factory.CopyFrom(copyTravel, new EntityId(originalId), proposal.Id, target.Id, copyTravel.Name, copyTravel.Destination, copyTravel.Identity, copyTravel.GetExpenses());
                    result.Success.Add(createdTravel);
                }
                catch(Exception e) {
                    result.Failed.Add(new InnerFail(copyTravel.Id, e.Message));
                }
            }
            await travelRepository.CreateBatchAsync(result.Success);
            return result;
        }
        /// <summary>
        /// Trip moves require add, edit and delete rights on travels.
        /// </summary>
        private void EnsureCanMoveTrips(Func<FeatureId, PermissionSet, bool> permissionResolver) {
            if(!permissionResolver(FeatureId.Travels, PermissionSet.Add | PermissionSet.Edit | PermissionSet.Delete))
                throw new EstimatorActivityForbiddenException();
        }

        /// <summary>
        /// Repoints the moved tasks' resource estimates to aliases in the target. First it finds
        /// aliases that estimates use but that did not end up in the alias step's successes, maps
        /// or copies those, and then rewrites every estimate whose alias appears in the relocator.
        /// </summary>
        private async Task MoveAliasEstimatesAsync(IDictionary<EntityId, ResourceEstimate> aliasEstimates, InnerResult<ResourceAlias> aliasesResult, IResourceAliasRepository aliasRepository, IResourceEstimateRepository aliasEstimateRepository, GuidRelocator aliasRelocator) {
            if(aliasEstimates.Count == 0) return;
            // For each success, GetOriginal is tried first, and when it is not Guid.Empty that
            // value is compared instead of the alias's own id, so copies still match their source.
            // For example, if task T1 has estimate E1 on alias A and only alias B was requested, A
            // becomes urgent.
            var urgentAliases = new List<EntityId>(aliasEstimates.Values.Where(e => !aliasesResult.Success.Any(a => (aliasRelocator.GetOriginal(a.Id.Value) != Guid.Empty ? aliasRelocator.GetOriginal(a.Id.Value) : a.Id.Value) == e.Alias.Value)).Select(e => e.Alias));
            var urgentResult = urgentAliases.Count > 0 ? await aliasRepository.FindAllByIdsAsync(proposal.Id, urgentAliases) : new List<ResourceAlias>();

            var aliasesToCopy = new List<ResourceAlias>();
            // Urgent aliases follow the same rule as requested ones: map onto a compatible
            // same-named target alias, throw on an incompatible one, otherwise copy. They are
            // never moved or deleted, since other tasks may still use them.
            foreach(var extraAlias in urgentResult) {
                var existingAlias = await aliasRepository.FindByNameAsync(target.Id, extraAlias.Name);
                if(existingAlias != null) {
                    if(existingAlias.HasEqualIdentity(extraAlias))
                        aliasRelocator.Relocate(extraAlias.Id.Value, existingAlias.Id.Value);
                    else
                        throw new InvalidOperationException($"Resource '{extraAlias.Name.Value}' already exists in target PBS and is incompatible.");
                }
                else
                    aliasesToCopy.Add(extraAlias);
            }

            // Copied urgent aliases are added to the caller's alias result so they appear as
            // successes in the final batch result.
            var copyAliasResult = await CopyAliasesAsync(aliasRepository, aliasesToCopy, aliasRelocator);
            aliasesResult.Success.AddRange(copyAliasResult.Success);
            aliasesResult.Failed.AddRange(copyAliasResult.Failed);
            aliasesResult.Deleted.AddRange(copyAliasResult.Deleted);

            // Every relocated source id, whether from the alias step or the urgent step, repoints
            // every estimate found for that alias.
            foreach(var aliasId in aliasRelocator.Sources) {
                foreach(var estimate in aliasEstimates.Values.Where(e => e.Alias.Value == aliasId).ToList()) {
                    estimate.Move((EntityId)aliasRelocator.Resolve(aliasId));
                    aliasEstimates[estimate.Id] = estimate;
                }
            }

            // Saves all loaded estimates, including any whose alias had no relocation and so kept
            // its reference.
            await aliasEstimateRepository.UpdateBatchAsync(aliasEstimates.Values);
        }
        /// <summary>
        /// Loads every resource estimate attached to the given tasks, used both for the permission
        /// check and for repointing.
        /// </summary>
        private async Task<IEnumerable<ResourceEstimate>> GetAliasEstimatesAsync(IEnumerable<Model.Task> tasks, IResourceEstimateRepository repository) {
            var taskIds = tasks.Select(t => t.Id);
            return await repository.FindByTasksAsync(taskIds);
        }

        /// <summary>
        /// Travel counterpart of MoveAliasEstimatesAsync. It takes trips that estimates reference
        /// but that are missing from the trip results, maps or copies them into the target using
        /// the Destination rule, then repoints every estimate whose trip is in the relocator.
        /// </summary>
        private async Task MoveTravelEstiamtesAsync(IDictionary<EntityId, TravelEstimate> travelEstimates, InnerResult<Travel> tripsResult, ITravelRepository travelRepository, ITravelEstimateRepository travelEstimateRepository, GuidRelocator travelRelocator) {
            if(travelEstimates.Count == 0) return;
            // Like the alias case, a successful trip is matched through its GetOriginal value when
            // it is not Guid.Empty, otherwise through its own id.
            var urgentTrips = new List<EntityId>(travelEstimates.Values.Where(e => !tripsResult.Success.Any(t => (travelRelocator.GetOriginal(t.Id.Value) != Guid.Empty ? travelRelocator.GetOriginal(t.Id.Value) : t.Id.Value) == e.Travel.Value)).Select(e => e.Travel));
            var urgentResult = urgentTrips.Count > 0 ? await travelRepository.FindAllByTravelsAsync(proposal.Id, urgentTrips) : new List<Travel>();

            var tripsToCopy = new List<Travel>();
            foreach(var extraTravel in urgentResult) {
                var existingTravel = await travelRepository.FindByNameAsync(target.Id, extraTravel.Name);
                if(existingTravel != null) {
                    if(existingTravel.Destination == extraTravel.Destination)
                        travelRelocator.Relocate(extraTravel.Id.Value, existingTravel.Id.Value);
                    else
                        throw new InvalidOperationException($"Travel '{extraTravel.Name.Value}' already exists in target PBS and is incompatible.");
                }
                else
                    tripsToCopy.Add(extraTravel);
            }

            var copyTripsResult = await CopyTripsAsync(travelRepository, tripsToCopy, travelRelocator);
            tripsResult.Success.AddRange(copyTripsResult.Success);
            tripsResult.Failed.AddRange(copyTripsResult.Failed);
            tripsResult.Deleted.AddRange(copyTripsResult.Deleted);

            // Each relocated source trip, whether requested or urgent, sends every estimate that
            // references it to the resolved target trip.
            foreach(var travelId in travelRelocator.Sources) {
                foreach(var estimate in travelEstimates.Values.Where(e => e.Travel.Value == travelId).ToList()) {
                    estimate.Move((EntityId)travelRelocator.Resolve(travelId));
                    travelEstimates[estimate.Id] = estimate;
                }
            }

            await travelEstimateRepository.UpdateBatchAsync(travelEstimates.Values);
        }
        /// <summary>
        /// Loads every travel estimate attached to the given tasks.
        /// </summary>
        private async Task<IEnumerable<TravelEstimate>> GetTravelEstimatesAsync(IEnumerable<Model.Task> tasks, ITravelEstimateRepository repository) {
            var taskIds = tasks.Select(t => t.Id);
            return await repository.FindByTasksAsync(taskIds);
        }

        /// <summary>
        /// Wraps tasks, aliases and trips alike as DomainSuccessResult, keeping the order of the
        /// arguments.
        /// </summary>
        private IEnumerable<DomainSuccessResult> GenerateSuccessResult(params IEnumerable<AggregateRoot>[] innerResults) {
            var result = new List<DomainSuccessResult>();
            foreach(var inner in innerResults)
                result.AddRange(inner.Select(a => new DomainSuccessResult(a)));
            return result;
        }
        /// <summary>
        /// Converts stored failures into DomainFailResult with the entity id and exception message,
        /// in argument order.
        /// </summary>
        private IEnumerable<DomainFailResult> GenerateFailResult(params IEnumerable<InnerFail>[] innerResults) {
            var result = new List<DomainFailResult>();
            foreach(var inner in innerResults)
                result.AddRange(inner.Select(f => new DomainFailResult(f.Id, f.Exception)));
            return result;
        }
    }
}
