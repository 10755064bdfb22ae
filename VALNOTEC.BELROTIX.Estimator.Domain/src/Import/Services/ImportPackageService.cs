/*
 * Imports one package into a target proposal in two phases: first its breakdown structure entries
 * with their BOE and SOW texts and attachments, then its tasks with resource aliases, travels and
 * their estimates. Collaborating import services and repositories are resolved from the injected
 * provider on every call. Tasks are staged and created in one batch, and a task the batch rejects
 * has its staged aliases and travels withdrawn before the surviving tasks get their texts,
 * attachments and estimates recorded. Aliases, travels and estimates are written in batches at the
 * end, and created entities and event recorders are added to the result. The shared breakdown
 * dictionary is updated in place across calls.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    /// <summary>
    /// Holds no state besides the provider, so a single instance can serve several package imports
    /// in turn.
    /// </summary>
    public sealed class ImportPackageService : IImportPackageService
    {
        /// <summary>
        /// Source of every import service and repository used by ImportAsync; they are looked up on
        /// each call rather than stored.
        /// </summary>
        private readonly IServiceProvider provider;

        public ImportPackageService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// totalPBSImported maps breakdown entries to whether their texts and attachments were
        /// already imported; entries still false are processed here and flipped to true.
        /// validExistingPBSByTags is optional and only passed through to the breakdown import.
        /// </summary>
        public async Task<ImportPackageResult> ImportAsync(Package package, SharedInfo sharedInfo, ImportTargetInfo targetInfo, ImportReport report, IDictionary<ProposalBreakdownStructure, bool> totalPBSImported, IDictionary<string, bool> validExistingPBSByTags = null)
        {
            if (package == null)
            {
                throw new ArgumentNullException(nameof(Package));
            }
            if (sharedInfo == null)
            {
                throw new ArgumentNullException(nameof(SharedInfo));
            }
            if (targetInfo == null)
            {
                throw new ArgumentNullException(nameof(targetInfo));
            }

            ImportPackageResult result = new ImportPackageResult(package);
            provider.GetService<IProposalBreakdownStructureRepository>();
            IImportPBSService importPBSService = provider.GetService<IImportPBSService>();
            IImportPBSBOEService importPBSBOEService = provider.GetService<IImportPBSBOEService>();
            IImportPBSSOWService importPBSSOWService = provider.GetService<IImportPBSSOWService>();
            IImportPBSBOEAttachmentService importPBSBOEAttachmentService = provider.GetService<IImportPBSBOEAttachmentService>();
            IImportPBSSOWAttachmentService importPBSSOWAttachmentService = provider.GetService<IImportPBSSOWAttachmentService>();

            // Breakdown entries are imported before any task, and a failure of this step stops the
            // whole package.
            ImportPBSResultCollection pbsCollection = await importPBSService.ImportAsync(package.PBS, sharedInfo.PBS, totalPBSImported, targetInfo.Proposal, targetInfo.GeneralInfo.TextLinkType, validExistingPBSByTags);
            // On breakdown failure no task is attempted; each task of the package gets a Failed
            // record carrying the collection's single reason.
            if (pbsCollection.HasFailed)
            {
                result.MarkAsFailed();
                foreach (var t in package.Tasks)
                {
                    report.Add(new ImportReportRecord() { Result = "Failed", Task = t.OriginalName, Reason = pbsCollection.GetReason() });
                }
                return result;
            }

            List<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureImported> pbsImportedEvents = new List<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureImported>();

            // Only results that produced an entry are considered; failed entries inside a
            // non-failed collection are skipped silently.
            foreach (var pbs in pbsCollection.GetResults().Where(p => p.Success != null))
            {
                // The lookup compares by Id, so an entry already flagged true, or whose Id is not
                // a key at all, gets no texts, attachments or event here.
                if (totalPBSImported.Any(p => p.Key.Id == pbs.Success.Id && !p.Value))
                {
                    result.AddRecorder(pbs.Success);
                    pbsImportedEvents.Add(new ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureImported(pbs.Success));
                    // Id is nullable; its value is used to find the shared info that holds the
                    // entry's texts and attachment lists.
                    var pbsInfo = sharedInfo.PBS.Find(pbs.Success.Id.Value);
                    result.AddRecorder(await importPBSBOEService.ImportAsync(pbsInfo, targetInfo.GeneralInfo.TextLinkType));
                    result.AddRecorder(await importPBSSOWService.ImportAsync(pbsInfo, targetInfo.GeneralInfo.TextLinkType));
                    // Attachment services return several recorders, each added to the result on
                    // its own.
                    foreach (var attachment in await importPBSBOEAttachmentService.ImportAsync(pbsInfo.BOEAttachments, pbs.Success.Id, targetInfo.GeneralInfo.TextLinkType))
                    {
                        result.AddRecorder(attachment);
                    }
                    foreach (var attachment in await importPBSSOWAttachmentService.ImportAsync(pbsInfo.SOWAttachments, pbs.Success.Id, targetInfo.GeneralInfo.TextLinkType))
                    {
                        result.AddRecorder(attachment);
                    }

                    // Update total PBS imported.
                    totalPBSImported[pbs.Success] = true;
                }
            }

            // One aggregate event wraps all per-entry events and is recorded even when the list is
            // empty.
            EventRecorder recorderPbs = new EventRecorder();
            recorderPbs.Record(new ProposalManagement.Model.DomainEvents.ProposalBreakdownStructuresImported(pbsImportedEvents.ToArray()));
            result.AddRecorder(recorderPbs);
            // With no tasks the import counts as a success with zero tasks and no exceptions.
            if (package.Tasks.Count == 0)
            {
                result.MarkAsSucceded(0, false);
                return result;
            }

            IImportAliasService aliasService = provider.GetService<IImportAliasService>();
            IImportEstimateService estimateService = provider.GetService<IImportEstimateService>();
            IImportDiscreteEstimateService discreteService = provider.GetService<IImportDiscreteEstimateService>();
            IImportTravelService travelService = provider.GetService<IImportTravelService>();
            IImportTravelEstimateService travelEstimateService = provider.GetService<IImportTravelEstimateService>();
            IImportTravelDiscreteEstimateService travelDiscreteService = provider.GetService<IImportTravelDiscreteEstimateService>();
            IImportTaskService taskService = provider.GetService<IImportTaskService>();
            IImportTaskBOEService taskBOEService = provider.GetService<IImportTaskBOEService>();
            IImportTaskSOWService taskSOWService = provider.GetService<IImportTaskSOWService>();
            IImportTaskBOEAttachmentService taskBOEAttachmentService = provider.GetService<IImportTaskBOEAttachmentService>();
            IImportTaskSOWAttachmentService taskSOWAttachmentService = provider.GetService<IImportTaskSOWAttachmentService>();

            ITaskRepository taskRepository = provider.GetService<ITaskRepository>();
            IResourceAliasRepository aliasRepository = provider.GetService<IResourceAliasRepository>();
            IResourceEstimateRepository estimateRepository = provider.GetService<IResourceEstimateRepository>();
            ITravelRepository travelRepository = provider.GetService<ITravelRepository>();
            ITravelEstimateRepository travelEstimateRepository = provider.GetService<ITravelEstimateRepository>();

            // Without a travel rate table these defaults of 5 and 28 are used; they only reach the
            // travel estimate services.
            double daysPerWeek = targetInfo.HasTravelRateTable ? targetInfo.TravelRateTable.DaysPerWeek.Value : 5;
            double daysPerMonth = targetInfo.HasTravelRateTable ? targetInfo.TravelRateTable.DaysPerMonth.Value : 28;
            int succeded = 0;
            // This flag accumulates over the whole package and is never reset per task, so a
            // task's stored HasExceptions is true if any earlier task or estimate failed.
            bool hasExceptions = false;

            // Staging lists shared by all tasks; nothing in them is written until the batch calls
            // after the task loop.
            List<Domain.ProposalManagement.Model.Task> pbsTasks = new List<Domain.ProposalManagement.Model.Task>();
            List<ResourceAlias> pbsAliases = new List<ResourceAlias>();
            List<Travel> pbsTravels = new List<Travel>();
            List<ResourceEstimate> pbsEstimates = new List<ResourceEstimate>();
            List<TravelEstimate> pbsTravelEstimates = new List<TravelEstimate>();

            // Tasks with at least one successful estimate, kept with their per-estimate results
            // until the task batch is created.
            List<SucceddedTask> succeddedTasks = new List<SucceddedTask>();

            foreach (TaskInfo taskInfo in package.Tasks)
            {
                // A task that fails to import is reported and skipped; none of its estimates are
                // looked at.
                ImportTaskResult taskResult = await taskService.ImportAsync(taskInfo, targetInfo.Proposal, sharedInfo);
                if (taskResult.Failed != null)
                {
                    report.Add(new ImportReportRecord() { Result = "Failed", Task = taskResult.Failed.OriginalName, Reason = taskResult.Reason });
                    hasExceptions = true;
                    continue;
                }

                // The result arrays are parallel: index i of estimateResults and aliasResults
                // refers to the same estimate info.
                IEnumerable<IAliasEstimateInfo> estimateInfos = package.Estimates.FindAll(taskInfo.Id);
                int estimateCount = estimateInfos.Count();
                ImportEstimateResult[] estimateResults = new ImportEstimateResult[estimateCount];
                ImportAliasResult[] aliasResults = new ImportAliasResult[estimateCount];
                // Collected per task and passed to the alias service, which receives the staged
                // aliases as well.
                List<Guid> aliasIds = new List<Guid>();
                int i = 0;

                while (i < estimateCount)
                {
                    IAliasEstimateInfo estimateInfo = estimateInfos.ElementAt(i);
                    AliasInfo aliasInfo = package.Alias.Find(estimateInfo.Alias.Id);
                    // When the alias is missing, aliasResults[i] stays null and only the estimate
                    // result records the failure; later loops use null-conditional access for this
                    // case.
                    if (aliasInfo == null)
                    {
                        estimateResults[i] = ImportEstimateResult.Factory.Fail(estimateInfo, "Resource was not found.");
                        hasExceptions = true;
                        i++;
                        continue;
                    }

                    ImportAliasResult aliasResult = await aliasService.ImportAsync(aliasInfo, targetInfo.Proposal, aliasIds, pbsAliases);
                    aliasResults[i] = aliasResult;
                    if (aliasResults[i].Failed != null)
                    {
                        estimateResults[i] = ImportEstimateResult.Factory.Fail(estimateInfo, aliasResults[i].Reason);
                        hasExceptions = true;
                        i++;
                        continue;
                    }

                    // IsDiscrete decides the cast, so it must match the concrete type of the info;
                    // the discrete service needs only the proposal id.
                    if (estimateInfo.IsDiscrete)
                    {
                        ImportEstimateResult estimateResult = await discreteService.ImportAsync((DiscreteEstimateInfo)estimateInfo, targetInfo.Proposal.Id);
                        estimateResults[i] = estimateResult;
                    }
                    else
                    {
                        ImportEstimateResult estimateResult = await estimateService.ImportAsync((EstimateInfo)estimateInfo, targetInfo);
                        estimateResults[i] = estimateResult;
                    }

                    // An alias is staged only when both the alias and its estimate succeeded.
                    if (!(estimateResults[i].Success == null || aliasResults[i].Success == null))
                    {
                        pbsAliases.Add(aliasResults[i].Success);
                    }

                    hasExceptions |= estimateResults[i].Failed != null;

                    i++;
                }

                // Without a rate table travel estimates are ignored and these stay empty, so the
                // later travel loops do nothing.
                ImportTravelResult[] travelResults = Array.Empty<ImportTravelResult>();
                ImportTravelEstimateResult[] travelEstimateResults = Array.Empty<ImportTravelEstimateResult>();
                if (targetInfo.HasTravelRateTable)
                {
                    IEnumerable<ITravelEstimateInfo> travelEstimateInfos = package.TravelEstimates.FindAll(taskInfo.Id);
                    i = travelEstimateInfos.Count();
                    // A task with neither estimates nor travel estimates fails here; without a
                    // rate table the same task falls through to the invalid-estimates branch
                    // instead.
                    if (i == 0 && estimateCount == 0)
                    {
                        report.Add(new ImportReportRecord() { Result = "Failed", Task = (string)taskResult.Success.Name, Reason = "Task does not have estimates." });
                        hasExceptions = true;
                        continue;
                    }

                    // i is reused as the travel estimate count; both travel arrays are parallel by
                    // index k.
                    travelEstimateResults = new ImportTravelEstimateResult[i];
                    travelResults = new ImportTravelResult[i];
                    if (i > 0)
                    {
                        List<Guid> travelIds = new List<Guid>();
                        for (int k = 0; k < i; k++)
                        {
                            ITravelEstimateInfo travelEstimateInfo = travelEstimateInfos.ElementAt(k);
                            TravelInfo travelInfo = package.Travels.Find(travelEstimateInfo.Travel.Id);
                            // A missing travel leaves travelResults[k] null, mirroring the alias
                            // case above.
                            if (travelInfo == null)
                            {
                                travelEstimateResults[k] = ImportTravelEstimateResult.Factory.Fail(travelEstimateInfo, "Travel was not found.");
                                hasExceptions = true;
                                continue;
                            }

                            // travelIds is per task, while pbsTravels holds travels staged by
                            // every task so far.
                            ImportTravelResult travelResult = await travelService.ImportAsync(travelInfo, targetInfo.Proposal, travelIds, pbsTravels);
                            travelResults[k] = travelResult;
                            if (travelResults[k].Failed != null)
                            {
                                travelEstimateResults[k] = ImportTravelEstimateResult.Factory.Fail(travelEstimateInfo, travelResults[k].Reason);
                                hasExceptions = true;
                                continue;
                            }

                            if (travelEstimateInfo.IsDiscrete)
                            {
                                ImportTravelEstimateResult travelEstimateResult = await travelDiscreteService.ImportAsync((TravelDiscreteEstimateInfo)travelEstimateInfo, targetInfo, daysPerWeek, daysPerMonth);
                                travelEstimateResults[k] = travelEstimateResult;
                            }
                            else
                            {
                                ImportTravelEstimateResult travelEstimateResult = await travelEstimateService.ImportAsync((TravelEstimateInfo)travelEstimateInfo, targetInfo, daysPerWeek, daysPerMonth);
                                travelEstimateResults[k] = travelEstimateResult;
                            }

                            // A travel is staged only when it and its estimate both succeeded.
                            if (!(travelEstimateResults[k].Success == null || travelResults[k].Success == null))
                            {
                                pbsTravels.Add(travelResults[k].Success);
                            }

                            hasExceptions |= travelEstimateResults[k].Failed != null;
                        }
                    }
                }

                // One success is enough to keep a task; for example two estimates failing and one
                // succeeding keeps the task, flagged with exceptions.
                if (estimateResults.Any(e => e.Success != null) || travelEstimateResults.Any(e => e.Success != null))
                {
                    pbsTasks.Add(taskResult.Success);
                    succeddedTasks.Add(new SucceddedTask() { TaskInfo = taskInfo, TaskResult = taskResult, AliasResults = aliasResults, TravelResults = travelResults, EstimateResults = estimateResults, TravelEstimateResults = travelEstimateResults, HasExceptions = hasExceptions });
                }
                else
                {
                    // No estimate of this task succeeded, so any alias or travel objects returned
                    // for it are taken out of the shared staging lists.
                    for (i = 0; i < aliasResults.Length; i++)
                    {
                        if (aliasResults[i]?.Success != null)
                        {
                            pbsAliases.Remove(aliasResults[i].Success);
                        }
                    }

                    for (i = 0; i < travelResults.Length; i++)
                    {
                        if (travelResults[i]?.Success != null)
                        {
                            pbsTravels.Remove(travelResults[i].Success);
                        }
                    }

                    // The imported task itself is not added to pbsTasks, so it is never created by
                    // the batch.
                    report.Add(new ImportReportRecord() { Result = "Failed", Task = taskInfo.OriginalName, Reason = "Task estimates are invalid." });
                }
            }

            try
            {
                // Creating tasks before aliases and estimates lets a task rejected here drop its
                // dependants before they are written.
                await taskRepository.CreateBatchAsync(pbsTasks);
            }
            catch (EditCollectionException e)
            {
                // Captured first so pbsTasks can be narrowed to the created tasks once the
                // failures are handled.
                List<ProposalManagement.Model.Task> succeededItems = e.GetSucceededItems(pbsTasks).ToList();
                foreach (EditException exception in e.GetExceptions())
                {
                    // Single matches by task id and throws if no kept task, or more than one, has
                    // that id.
                    SucceddedTask failedTask = succeddedTasks.Single(t => t.TaskResult.Success.Id == exception.Id);
                    for (int i = 0; i < failedTask.AliasResults.Length; i++)
                    {
                        if (failedTask.AliasResults[i]?.Success != null)
                        {
                            pbsAliases.Remove(failedTask.AliasResults[i].Success);
                        }
                    }

                    for (int i = 0; i < failedTask.TravelResults.Length; i++)
                    {
                        if (failedTask.TravelResults[i]?.Success != null)
                        {
                            pbsTravels.Remove(failedTask.TravelResults[i].Success);
                        }
                    }

                    report.Add(new ImportReportRecord() { Result = "Failed", Task = failedTask.TaskInfo.OriginalName, Reason = exception.Message });
                    succeddedTasks.Remove(failedTask);
                }

                // After this pbsTasks holds only created tasks, so the final TasksImported event
                // leaves out rejected ones.
                pbsTasks = pbsTasks.Intersect(succeededItems).ToList();
            }

            // Only tasks that survived the batch reach this loop, and each adds its task, texts
            // and attachments to the result.
            foreach (SucceddedTask succeddedTask in succeddedTasks)
            {
                result.AddRecorder(succeddedTask.TaskResult.Success);
                result.AddRecorder(await taskBOEService.ImportAsync(succeddedTask.TaskInfo, targetInfo.GeneralInfo.TextLinkType));
                result.AddRecorder(await taskSOWService.ImportAsync(succeddedTask.TaskInfo, targetInfo.GeneralInfo.TextLinkType));
                foreach (var attachment in await taskBOEAttachmentService.ImportAsync(succeddedTask.TaskInfo.BOEAttachments, succeddedTask.TaskResult.Success.Id, targetInfo.GeneralInfo.TextLinkType))
                {
                    result.AddRecorder(attachment);
                }
                foreach (var attachment in await taskSOWAttachmentService.ImportAsync(succeddedTask.TaskInfo.SOWAttachments, succeddedTask.TaskResult.Success.Id, targetInfo.GeneralInfo.TextLinkType))
                {
                    result.AddRecorder(attachment);
                }

                List<ResourceAlias> notUsedAliases = new List<ResourceAlias>();

                // EstimateResults and AliasResults share indexes, built in the task loop above.
                for (int i = 0; i < succeddedTask.EstimateResults.Length; i++)
                {
                    if (succeddedTask.EstimateResults[i].Success != null)
                    {
                        // A successful estimate implies its alias result is non-null, since a
                        // missing or failed alias always sets a failed estimate, so no null check
                        // is needed.
                        if (succeddedTask.AliasResults[i].Success != null)
                        {
                            result.AddRecorder(succeddedTask.AliasResults[i].Success);
                        }

                        pbsEstimates.Add(succeddedTask.EstimateResults[i].Success);
                        result.AddRecorder(succeddedTask.EstimateResults[i].Success);
                        continue;
                    }

                    // Null-conditional access because the alias result is null when the alias was
                    // not found.
                    if (succeddedTask.AliasResults[i]?.Success != null)
                    {
                        notUsedAliases.Add(succeddedTask.AliasResults[i].Success);
                    }
                }

                // Aliases returned for this task whose estimate failed are passed to DeleteAsync;
                // the list may be empty.
                await aliasRepository.DeleteAsync(notUsedAliases);

                List<Travel> notUsedTravels = new List<Travel>();

                for (int i = 0; i < succeddedTask.TravelEstimateResults.Length; i++)
                {
                    if (succeddedTask.TravelEstimateResults[i].Success != null)
                    {
                        // As with aliases, a successful travel estimate implies a non-null travel
                        // result at the same index.
                        if (succeddedTask.TravelResults[i].Success != null)
                        {
                            result.AddRecorder(succeddedTask.TravelResults[i].Success);
                        }

                        pbsTravelEstimates.Add(succeddedTask.TravelEstimateResults[i].Success);
                        result.AddRecorder(succeddedTask.TravelEstimateResults[i].Success);
                        continue;
                    }

                    if (succeddedTask.TravelResults[i]?.Success != null)
                    {
                        notUsedTravels.Add(succeddedTask.TravelResults[i].Success);
                    }
                }

                // Travels whose estimate failed are passed to DeleteAsync in the same way as
                // unused aliases.
                await travelRepository.DeleteAsync(notUsedTravels);
                // Success records use Name, which may differ from OriginalName after a rename,
                // while failure records use OriginalName.
                report.Add(new ImportReportRecord() { Result = "Success", Task = succeddedTask.TaskInfo.Name, Reason = GenerateSuccessReason(succeddedTask.TaskInfo, succeddedTask.HasExceptions) });
                succeded++;
            }

            // The package succeeds if at least one task got through, with the flag telling whether
            // anything failed on the way.
            if (succeded > 0)
            {
                result.MarkAsSucceded(succeded, hasExceptions);
            }
            else
            {
                result.MarkAsFailed();
            }

            // Staged aliases, travels and estimates are written even when the result was marked
            // failed; aliases and travels go before the estimates that refer to them.
            await aliasRepository.CreateBatchAsync(pbsAliases);
            await travelRepository.CreateBatchAsync(pbsTravels);
            await estimateRepository.CreateBatchAsync(pbsEstimates);
            await travelEstimateRepository.CreateBatchAsync(pbsTravelEstimates);

            EventRecorder recorder = new EventRecorder();
            // One TaskImported event per created task, wrapped in a single TasksImported event.
            recorder.Record(new ProposalManagement.Model.DomainEvents.TasksImported(pbsTasks.Select(t => new ProposalManagement.Model.DomainEvents.TaskImported(t))));
            result.AddRecorder(recorder);
            return result;
        }

        /// <summary>
        /// Builds the message for a Success record; for example with exceptions and names "A" and
        /// "B" the text is "Task imported with exceptions. Renamed because A already exists."
        /// </summary>
        private string GenerateSuccessReason(TaskInfo info, bool hasExceptions)
        {
            string text = "Task imported" + (hasExceptions ? " with exceptions." : ".");
            if (info.OriginalName != info.Name)
            {
                text += " Renamed because " + info.OriginalName + " already exists.";
            }

            return text;
        }

        /// <summary>
        /// Keeps a task's import results together between the task loop and the batch creation, so
        /// a task rejected by the batch can have its staged aliases and travels removed.
        /// </summary>
        private sealed class SucceddedTask
        {
            public TaskInfo TaskInfo { get; set; }

            public ImportTaskResult TaskResult { get; set; }

            public ImportAliasResult[] AliasResults { get; set; }

            public ImportTravelResult[] TravelResults { get; set; }

            public ImportEstimateResult[] EstimateResults { get; set; }

            public ImportTravelEstimateResult[] TravelEstimateResults { get; set; }

            /// <summary>
            /// Copy of the package-wide exception flag as it stood when the task was kept.
            /// </summary>
            public bool HasExceptions { get; set; }
        }
    }
}
