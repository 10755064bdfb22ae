/*
 * Imports one proposal package in two phases: first its PBS nodes with their BOE and SOW text and
 * attachments, then each task with its aliases, travels and, when asked, their estimates. The
 * constructor resolves every collaborating import service and repository from the service
 * provider, and ImportAsync drives them in a fixed order, collecting what they produce on an
 * ImportFullProposalPackageResult and writing one report record per task. Tasks, aliases, travels
 * and estimates built across all tasks are gathered into lists and written with one batch insert
 * per repository only after the loop. The caller's totalPBSImported dictionary is shared state
 * that marks which PBS nodes are already done, so a node is imported once across several packages.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services {
    /// <summary>
    /// Stateless between calls apart from the resolved collaborators, so one instance can run
    /// several packages in turn; each ImportAsync call keeps its working lists in locals.
    /// </summary>
    public sealed class ImportFullProposalPackageService : IImportFullProposalPackageService {
        #region Fields

        /// <summary>
        /// Kept alongside the resolved services; Initialize reads from the constructor argument,
        /// not from this field.
        /// </summary>
        private readonly IServiceProvider provider;

        private IImportPBSService pbsService;
        private IImportPBSBOEService pbsBOEService;
        private IImportPBSSOWService pbsSOWService;
        private IImportPBSBOEAttachmentService pbsBOEAttachmentService;
        private IImportPBSSOWAttachmentService pbsSOWAttachmentService;

        private IImportFullProposalAliasService aliasService;
        private IImportFullProposalEstimateService estimateService;
        private IImportFullProposalDiscreteEstimateService discreteService;

        private IImportFullProposalTravelService travelService;
        private IImportFullProposalTravelEstimateService travelEstimateService;
        private IImportFullProposalTravelDiscreteEstimateService travelDiscreteService;

        private IImportFullProposalTaskService taskService;
        private IImportTaskBOEService taskBOEService;
        private IImportTaskSOWService taskSOWService;
        private IImportTaskBOEAttachmentService taskBOEAttachmentService;
        private IImportTaskSOWAttachmentService taskSOWAttachmentService;

        /// <summary>
        /// Repositories used only at the end of ImportAsync for the batched inserts.
        /// </summary>
        private ITaskRepository taskRepository;
        private IResourceAliasRepository aliasRepository;
        private IResourceEstimateRepository estimateRepository;
        private ITravelRepository travelRepository;
        private ITravelEstimateRepository travelEstimateRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// Services are resolved eagerly here, so every dependency is fetched once per instance
        /// rather than per import.
        /// </summary>
        public ImportFullProposalPackageService(IServiceProvider provider) {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
            this.Initialize(provider);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each collaborator is fetched by interface through GetService; the order of these calls
        /// has no effect on the result.
        /// </summary>
        private void Initialize(IServiceProvider provider) {
            this.pbsService = provider.GetService<IImportPBSService>();
            this.pbsBOEService = provider.GetService<IImportPBSBOEService>();
            this.pbsSOWService = provider.GetService<IImportPBSSOWService>();
            this.pbsBOEAttachmentService = provider.GetService<IImportPBSBOEAttachmentService>();
            this.pbsSOWAttachmentService = provider.GetService<IImportPBSSOWAttachmentService>();

            this.aliasService = provider.GetService<IImportFullProposalAliasService>();
            this.estimateService = provider.GetService<IImportFullProposalEstimateService>();
            this.discreteService = provider.GetService<IImportFullProposalDiscreteEstimateService>();

            this.travelService = provider.GetService<IImportFullProposalTravelService>();
            this.travelEstimateService = provider.GetService<IImportFullProposalTravelEstimateService>();
            this.travelDiscreteService = provider.GetService<IImportFullProposalTravelDiscreteEstimateService>();

            this.taskService = provider.GetService<IImportFullProposalTaskService>();
            this.taskBOEService = provider.GetService<IImportTaskBOEService>();
            this.taskSOWService = provider.GetService<IImportTaskSOWService>();
            this.taskBOEAttachmentService = provider.GetService<IImportTaskBOEAttachmentService>();
            this.taskSOWAttachmentService = provider.GetService<IImportTaskSOWAttachmentService>();

            this.taskRepository = provider.GetService<ITaskRepository>();
            this.aliasRepository = provider.GetService<IResourceAliasRepository>();
            this.estimateRepository = provider.GetService<IResourceEstimateRepository>();
            this.travelRepository = provider.GetService<ITravelRepository>();
            this.travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();
        }

        /// <summary>
        /// The steps run in order: PBS import, PBS events, then the task loop, task events, marking
        /// the result and the batch inserts. An exception thrown inside the loop stops the call
        /// before any batch insert runs.
        /// </summary>
        public async Task<ImportFullProposalPackageResult> ImportAsync(
            ImportFullProposalPackage package,
            ImportFullProposalSharedInfo sharedInfo,
            IDictionary<ProposalBreakdownStructure, Boolean> totalPBSImported,
            ImportedProposalDataResult importedProposalData,
            ImportReport report,
            Boolean includeEstimates) {
            // The two inputs read first are checked up front; sharedInfo and report are used
            // without a check.
            if (package is null) {
                throw new ArgumentNullException("Package");
            }

            if (importedProposalData is null) {
                throw new ArgumentNullException("SharedInfo");
            }

            var result = new ImportFullProposalPackageResult(package);

            var proposal = importedProposalData.Proposal;
            var generalInfo = importedProposalData.GeneralInfo;


            // PBS Package
            var pbsResult = this.pbsService.Import(
                package.PBS,
                sharedInfo.PBS,
                totalPBSImported,
                proposal,
                generalInfo.TextLinkType);

            // A PBS failure fails the whole package: every task gets a "Failed" record carrying
            // the PBS reason and no task is imported.
            if (pbsResult.HasFailed) {
                result.MarkAsFailed();

                foreach (var info in package.Tasks) {
                    report.Add(new ImportReportRecord {
                        Result = "Failed",
                        Task = info.OriginalName,
                        Reason = pbsResult.GetReason()
                    });
                }

                return result;
            }

            // Collected so that one aggregate event can be raised for all PBS nodes imported by
            // this call.
            var pbsImportedEvents = new List<ProposalBreakdownStructureImported>();

            // Only PBS results with a Success entity are considered; failed or skipped entries are
            // passed over.
            foreach (var pbs in pbsResult.GetResults().Where(p => p.Success != null)) {
                // A node is imported only when the shared dictionary holds it as not yet done
                // (value false), matched by Id; nodes already set true by an earlier package are
                // skipped.
                if (totalPBSImported.Any(p => p.Key.Id == pbs.Success.Id && !p.Value)) {
                    result.AddRecorder(pbs.Success);
                    pbsImportedEvents.Add(new ProposalBreakdownStructureImported(pbs.Success));

                    // BOE, SOW and attachments are looked up from the shared PBS info by the new
                    // node's Id and recorded on the result beside the node.
                    var pbsInfo = sharedInfo.PBS.Find(pbs.Success.Id.Value);
                    result.AddRecorder(await this.pbsBOEService.ImportAsync(pbsInfo, generalInfo.TextLinkType));
                    result.AddRecorder(await this.pbsSOWService.ImportAsync(pbsInfo, generalInfo.TextLinkType));

                    foreach (var attachment in await this.pbsBOEAttachmentService.ImportAsync(pbsInfo.BOEAttachments, pbs.Success.Id, generalInfo.TextLinkType)) {
                        result.AddRecorder(attachment);
                    }

                    foreach (var attachment in await this.pbsSOWAttachmentService.ImportAsync(pbsInfo.SOWAttachments, pbs.Success.Id, generalInfo.TextLinkType)) {
                        result.AddRecorder(attachment);
                    }

                    // Setting the flag to true makes later packages that share this dictionary
                    // skip the node.
                    totalPBSImported[pbs.Success] = true;
                }
            }

            // Raise Domain Events
            var evRecorder = new EventRecorder();
            // Recorded even when the list is empty, so the event always carries an array, possibly
            // of length zero.
            evRecorder.Record(new ProposalBreakdownStructuresImported(pbsImportedEvents.ToArray()));

            result.AddRecorder(evRecorder);

            // Tasks
            if (package.Tasks.Count == 0) {
                // With no tasks the package still counts as succeeded with zero tasks and no
                // exceptions, after its PBS work has been recorded.
                result.MarkAsSucceded(0, false);

                return result;
            }

            var succeded = 0;

            // Declared outside the task loop and never reset, so once any task sets it, every
            // later task's report and the final result see it as true.
            var hasExceptions = false;

            // These lists span all tasks; the alias and travel services also receive them, so
            // entities created for earlier tasks are visible while later ones are imported.
            var pbsTasks = new List<ProposalManagement.Model.Task>();
            var pbsAliases = new List<ResourceAlias>();
            var pbsTravels = new List<Travel>();
            var pbsEstimates = new List<ResourceEstimate>();
            var pbsTravelEstimates = new List<TravelEstimate>();

            foreach (var taskInfo in package.Tasks) {
                var taskResult = this.taskService.Import(taskInfo, proposal, importedProposalData.TaskCustomFields);

                // A failed task gets a report record and is skipped entirely: none of its aliases,
                // travels or estimates are imported.
                if (taskResult.Failed != null) {
                    report.Add(new ImportReportRecord {
                        Result = "Failed",
                        Task = taskResult.Failed.OriginalName,
                        Reason = taskResult.Reason
                    });

                    hasExceptions = true;

                    continue;
                }

                var estimates = package.Estimates.FindAll(taskInfo.Id);

                var aliases = package.Alias.FindAllByTask(taskInfo.Id);

                var taskAlias = aliases.Count();

                // Arrays are indexed the same as the task's alias list; with includeEstimates
                // false the estimate array has length zero. Example: three aliases and no
                // estimates give aliasResults of length 3 and estimateResults of length 0.
                var estimateResults = new ImportFullProposalEstimateResult[includeEstimates ? taskAlias : 0];
                var aliasResults = new ImportFullProposalAliasResult[taskAlias];

                var resourceCustomFields = new List<Guid>();

                for (var i = 0; i < taskAlias; i++) {
                    var aliasInfo = aliases.ElementAt(i);
                    // The resource custom field list is shared by all aliases of this task and
                    // starts empty for each task.
                    aliasResults[i] = this.aliasService.Import(aliasInfo, proposal, importedProposalData, resourceCustomFields, pbsAliases);

                    if (aliasResults[i].Failed != null) {
                        hasExceptions = true;

                        continue;
                    }

                    // An alias result may be neither failed nor successful (skipped); only new
                    // aliases are queued for insertion.
                    if (aliasResults[i].Success != null) {
                        pbsAliases.Add(aliasResults[i].Success);
                    }

                    if (!includeEstimates) {
                        continue;
                    }

                    // At most one estimate is taken per alias, the first whose alias Id matches.
                    var estimateInfo = estimates.FirstOrDefault(e => e.Alias.Id == aliasInfo.Id);

                    if (estimateInfo == null) {
                        continue;
                    }

                    ImportFullProposalEstimateResult estimateResult;

                    // Discrete estimates use their own service and are cast to the concrete info
                    // type that IsDiscrete marks.
                    if (estimateInfo.IsDiscrete) {
                        estimateResult = this.discreteService.Import((ImportFullProposalDiscreteEstimateInfo)estimateInfo, proposal.Id);
                    } else {
                        estimateResult = this.estimateService.Import((ImportFullProposalEstimateInfo)estimateInfo, proposal.Id, importedProposalData);
                    }

                    // Duplicates are searched only among this task's earlier estimate results; a
                    // second successful estimate for the same task and alias aborts the whole
                    // import with an exception.
                    if (estimateResult.Success != null) {
                        var duplicated = estimateResults
                            .Where(e => e?.Success != null)
                            .FirstOrDefault(e => e.Success.Task == estimateResult.Success.Task && e.Success.Alias == estimateResult.Success.Alias) ;

                        if (duplicated != null) {
                            // The task name is looked up among earlier tasks and otherwise taken
                            // from the task being imported, because the current task is added to
                            // pbsTasks only after this loop.
                            var task = (pbsTasks.Find(t => t.Id == estimateResult.Success.Task) ?? taskResult.Success).Name;
                            var alias = pbsAliases.Find(a => a.Id == estimateResult.Success.Alias).Name;

                            var verification = new ResourceEstimateVerification(estimateResult.Success, task, alias);

                            throw new ResourceEstimateDuplicatedException(estimateResult.Success, verification);
                        }
                    }

                    // A failed estimate is still stored, but the later pass skips it because only
                    // results with Success are used.
                    estimateResults[i] = estimateResult;

                    hasExceptions |= estimateResults[i].Failed != null;
                }

                var travelRateTable = importedProposalData.SourceData.TravelRateTable;

                // Days per week and per month come from the source travel rate table and are
                // passed to both travel estimate services.
                var daysPerWeek = travelRateTable?.DaysPerWeek.Value ?? 5.0;
                var daysPerMonth = travelRateTable?.DaysPerMonth.Value ?? 28.0;

                var travelResults = Array.Empty<ImportFullProposalTravelResult>();
                var travelEstimateResults = Array.Empty<ImportFullProposalTravelEstimateResult>();

                // Without a travel rate table no travels or travel estimates are imported for the
                // task and both travel arrays stay empty.
                if (travelRateTable != null) {
                    var travelEstimates = package.TravelEstimates.FindAll(taskInfo.Id);
                    var travels = package.Travels.FindAllByTask(taskInfo.Id);

                    var taskTravel = travels.Count();

                    // Same layout as the alias arrays: indexed by the task's travel list, with the
                    // estimate array empty when estimates are excluded.
                    travelEstimateResults = new ImportFullProposalTravelEstimateResult[includeEstimates ? taskTravel : 0];
                    travelResults = new ImportFullProposalTravelResult[taskTravel];

                    var resourceTravelCustomFields = new List<Guid>();

                    for (var i = 0; i < taskTravel; i++) {
                        var travelInfo = travels.ElementAt(i);
                        // The travel services receive pbsTravels, the list of travels created so
                        // far across all tasks.
                        travelResults[i] = this.travelService.Import(travelInfo, proposal, importedProposalData, resourceTravelCustomFields, pbsTravels);

                        if (travelResults[i].Failed != null) {
                            hasExceptions = true;

                            continue;
                        }

                        if (travelResults[i].Success != null) {
                            pbsTravels.Add(travelResults[i].Success);
                        }

                        if (!includeEstimates) {
                            continue;
                        }

                        // The first travel estimate whose travel Id matches is taken; others for
                        // the same travel are ignored.
                        var travelEstimateInfo = travelEstimates.FirstOrDefault(te => te.Travel.Id == travelInfo.Id);

                        if (travelEstimateInfo == null) {
                            continue;
                        }

                        ImportFullProposalTravelEstimateResult travelEstimateResult;

                        // Discrete travel estimates also get the source travel expense library,
                        // while the other service gets the whole imported proposal data.
                        if (travelEstimateInfo.IsDiscrete) {
                            travelEstimateResult = this.travelDiscreteService.Import((ImportFullProposalTravelDiscreteEstimateInfo)travelEstimateInfo, proposal.Id, daysPerWeek, daysPerMonth, importedProposalData.SourceData.TravelExpenseLibrary);
                        } else {
                            travelEstimateResult = this.travelEstimateService.Import((ImportFullProposalTravelEstimateInfo)travelEstimateInfo, proposal.Id, daysPerWeek, daysPerMonth, importedProposalData);
                        }

                        // As with resource estimates, a second successful travel estimate for the
                        // same task and travel within this task throws and ends the import.
                        if (travelEstimateResult.Success != null) {
                            var duplicated = travelEstimateResults
                                .Where(e => e?.Success != null)
                                .FirstOrDefault(e => e.Success.Task == travelEstimateResult.Success.Task && e.Success.Travel == travelEstimateResult.Success.Travel);

                            if (duplicated != null) {
                                var verification = new TravelEstimateVerification(travelEstimateResult.Success);

                                throw new TravelEstimateDuplicatedException(travelEstimateResult.Success, verification);
                            }
                        }

                        travelEstimateResults[i] = travelEstimateResult;

                        hasExceptions |= travelEstimateResults[i].Failed != null;
                    }
                }

                // The task is recorded only after all of its aliases and travels were processed
                // without an exception, so an aborted task leaves nothing on the result.
                pbsTasks.Add(taskResult.Success);
                result.AddRecorder(taskResult.Success);
                result.AddRecorder(await this.taskBOEService.ImportAsync(taskInfo, generalInfo.TextLinkType));
                result.AddRecorder(await this.taskSOWService.ImportAsync(taskInfo, generalInfo.TextLinkType));

                // Attachments are linked by the Id of the newly created task, not the Id from the
                // package.
                foreach (var attachment in await this.taskBOEAttachmentService.ImportAsync(taskInfo.BOEAttachments, taskResult.Success.Id, generalInfo.TextLinkType)) {
                    result.AddRecorder(attachment);
                }

                foreach (var attachment in await this.taskSOWAttachmentService.ImportAsync(taskInfo.SOWAttachments, taskResult.Success.Id, generalInfo.TextLinkType)) {
                    result.AddRecorder(attachment);
                }

                // This pass records the results: successful aliases are recorded, and each
                // non-failed alias, new or skipped, has its estimate queued.
                for (var i = 0; i < aliasResults.Length; i++) {
                    // For a skipped alias the Id of the existing one is used, so estimates can
                    // attach to aliases that were already present.
                    var aliasId = aliasResults[i].Failed == null ? (aliasResults[i].Success == null ? aliasResults[i].Skipped.Id : aliasResults[i].Success.Id.Value) : default;

                    if (aliasResults[i].Failed != null) {
                        continue;
                    }

                    if (aliasResults[i].Success != null) {
                        result.AddRecorder(aliasResults[i].Success);
                    }

                    // Null entries, left for aliases without an estimate, are passed over by the
                    // null-conditional checks.
                    var estimate = estimateResults.FirstOrDefault(e => e?.Success?.Alias.Value == aliasId);

                    if (estimate?.Success != null) {
                        pbsEstimates.Add(estimate.Success);

                        result.AddRecorder(estimate.Success);
                    }
                }

                // Same recording pass for travels and their travel estimates, matched by travel
                // Id.
                for (int i = 0; i < travelResults.Length; i++) {
                    var travelId = travelResults[i].Failed == null ? (travelResults[i].Success == null ? travelResults[i].Skipped.Id : travelResults[i].Success.Id.Value) : default;

                    if (travelResults[i].Failed != null) {
                        continue;
                    }

                    if (travelResults[i].Success != null) {
                        result.AddRecorder(travelResults[i].Success);
                    }

                    var travelEstimate = travelEstimateResults.FirstOrDefault(te => te?.Success?.Travel.Value == travelId);

                    if (travelEstimate?.Success != null) {
                        pbsTravelEstimates.Add(travelEstimate.Success);

                        result.AddRecorder(travelEstimate.Success);
                    }
                }

                // A success record is written for each task that got this far, even when some of
                // its aliases, travels or estimates failed.
                report.Add(new ImportReportRecord {
                    Result = "Success",
                    Task = taskInfo.Name,
                    Reason = this.GenerateSuccessReason(taskInfo, hasExceptions)
                });

                // Counts only tasks that were imported; failed tasks leave it unchanged.
                succeded++;
            }

            // Persistence of the imported data is grouped into a single batch insert
            // per repository once all tasks have been processed.

            // Raise Domain Events
            evRecorder = new EventRecorder();
            // One aggregate event wraps a TaskImported event for each task created in this call.
            evRecorder.Record(new TasksImported(pbsTasks.Select(t => new TaskImported(t))));

            result.AddRecorder(evRecorder);

            // The package fails only when no task succeeded. Example: with 3 tasks of which 1
            // failed it succeeds with a count of 2 and exceptions set.
            if (succeded > 0) {
                result.MarkAsSucceded(succeded, hasExceptions);
            } else {
                result.MarkAsFailed();
            }

            // Inserts run in dependency order after the result is marked: tasks first, then
            // aliases and travels, then the estimates that refer to them.
            await this.taskRepository.CreateBatchAsync(pbsTasks);
            await this.aliasRepository.CreateBatchAsync(pbsAliases);
            await this.travelRepository.CreateBatchAsync(pbsTravels);
            await this.estimateRepository.CreateBatchAsync(pbsEstimates);
            await this.travelEstimateRepository.CreateBatchAsync(pbsTravelEstimates);

            return result;
        }

        /// <summary>
        /// Builds the text of the "Success" report record for a task.
        /// </summary>
        private String GenerateSuccessReason(
            TaskInfo info,
            Boolean hasExceptions) {
            // Example: hasExceptions true gives "Task imported with exceptions." and false gives
            // "Task imported.".
            var reason = $"Task imported{(hasExceptions ? " with exceptions." : ".")}";
            // A task whose name was changed on import gets a note naming the original. Example:
            // OriginalName "Design" and Name "Design (2)" add " Renamed because Design already
            // exists."
            if (info.OriginalName != info.Name) {
                reason += $" Renamed because {info.OriginalName} already exists.";
            }


            return reason;
        }

        #endregion
    }
}
