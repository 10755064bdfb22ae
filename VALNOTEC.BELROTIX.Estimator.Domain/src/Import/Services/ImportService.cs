/*
 * Imports a collection of packages into an existing proposal. It loads the proposal together with
 * its general info, curve library, travel expense library and travel rate table, bundles them into
 * one ImportTargetInfo, and hands each package in turn to IImportPackageService. Every package
 * call shares one report, one dictionary of PBS entries collected across packages, and, when the
 * proposal has tags, one tag-validity dictionary. After the loop the collected PBS entries are
 * created in one batch and the task totals are written to the report. The report is then stored,
 * and its events plus a completion event are appended to the result's recorder.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportService : IImportService
    {
        /// <summary>
        /// Every repository and service is resolved from this provider during each import call, so
        /// the instance keeps no other state between imports.
        /// </summary>
        private readonly IServiceProvider provider;

        public ImportService(IServiceProvider provider)
        {
            if (provider is null)
                throw new ArgumentNullException(nameof(IServiceProvider));

            this.provider = provider;
        }

        /// <summary>
        /// Packages are processed one at a time in enumeration order. Each package lands in
        /// Succeeded, WithExceptions or Failed, or in none of them if its result has neither
        /// Success nor Failed set.
        /// </summary>
        public async Task<ImportResult> ImportAsync(PackageCollection packages, SharedInfo sharedInfo, EntityId proposal)
        {
            if (packages is null)
                throw new ArgumentNullException(nameof(PackageCollection));

            if (sharedInfo is null)
                throw new ArgumentNullException(nameof(SharedInfo));

            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var repository = provider.GetService<IProposalRepository>();

            var result = new ImportResult();

            // The loaded proposal supplies the name recorded on the report and is carried in the
            // completion event.
            var target = await repository.FindByAsync(proposal);
            var generalInfoRepository = provider.GetService<IProposalGeneralInfoRepository>();
            var generalInfoCache = provider.GetService<IProposalGeneralInfoCache>();
            var generalInfo = await generalInfoRepository.FindByAsync(proposal, generalInfoCache);

            var curveLibraryRepository = provider.GetService<ICurveLibraryRepository>();
            var curveLibrary = await curveLibraryRepository.FindByProposalAsync(proposal);

            var travelExpenseLibraryRepository = provider.GetService<ITravelExpenseLibraryRepository>();
            var expenseLibrary = await travelExpenseLibraryRepository.FindByProposalAsync(proposal);

            var travelRateTableRepository = provider.GetService<ITravelRateTableRepository>();
            var travelRateTable = await travelRateTableRepository.FindByProposalAsync(proposal);

            var packageService = provider.GetService<IImportPackageService>();

            var reportId = EntityId.NextId();

            var report = ImportReport.Factory.Create(reportId, proposal, target.Name);

            int succeeded = 0;
            int failed = 0;

            var taggableComponentRepo = provider.GetService<ITaggableComponentRepository>();
            var hasTags = await taggableComponentRepo.HasTagsAsync(proposal);
            // Null when the proposal has no tags, and the package service receives that null.
            // Otherwise one dictionary is shared by all packages.
            var validExistingPBSByTags = hasTags ? new Dictionary<string, bool>() : default;

            // Keyed by PBS, so a PBS reached by several packages is kept once. Only the keys are
            // persisted below.
            var totalPBSImported = new Dictionary<ProposalBreakdownStructure, bool>();

            var targetInfo = new ImportTargetInfo(target, generalInfo, curveLibrary, expenseLibrary, travelRateTable);

            foreach (var package in packages)
            {
                var packageResult = await packageService.ImportAsync(package, sharedInfo, targetInfo, report, totalPBSImported, validExistingPBSByTags);

                // Events from each package's recorders are copied in order, ahead of the report's
                // own events.
                foreach (var recorder in packageResult.GetRecorders())
                {
                    foreach (var @event in recorder.GetEvents())
                        result.Recorder.Record(@event);
                }

                // Success is checked before Failed. A successful package that also reports
                // exceptions is listed under WithExceptions, not Succeeded.
                if (!(packageResult.Success is null))
                {
                    if (packageResult.HasExceptions)
                        result.WithExceptions.Add(package);
                    else
                        result.Succeeded.Add(package);
                }
                else if (!(packageResult.Failed is null))
                {
                    result.Failed.Add(package);
                }

                // Task counts add up over all packages; for example, packages with 3 succeeded/1
                // failed and 2/0 give totals of 5 and 1.
                succeeded += packageResult.SucceededTasks;
                failed += packageResult.FailedTasks;
            }

            var proposalPBSRepository = provider.GetService<IProposalBreakdownStructureRepository>();

            // Runs once after every package has been processed, so PBS entries gathered by any
            // package are created together.
            await proposalPBSRepository.CreateBatchAsync(totalPBSImported.Keys);

            report.UpdateSucessTotal(succeeded);
            report.UpdateFailedTotal(failed);

            var reportRepository = provider.GetService<IImportReportRepository>();

            reportRepository.Create(report);

            // Report events follow all package events, and the completion event below is always
            // recorded last.
            foreach (var @event in report.GetEvents())
                result.Recorder.Record(@event);

            // The result carries the generated report id, so the stored report can be found from
            // it.
            result.Id = reportId;

            result.Recorder.Record(new ProposalImportCompleted(target, report));

            return result;
        }
    }
}
