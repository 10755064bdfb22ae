/*
 * Imports a whole proposal. It first imports the proposal info package, then imports each package
 * in turn through the package service. One report, one imported-proposal result and one dictionary
 * of breakdown structures are shared by every package call. Domain events from each step are
 * copied into the result's recorder in the order the steps run, ending with a completion event.
 * After the loop, the collected breakdown structures are saved in one batch, and the report
 * receives task totals before it is created in its repository.
 */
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
    public sealed class ImportFullProposalService : IImportFullProposalService
    {
        private readonly IServiceProvider provider;

        public ImportFullProposalService(IServiceProvider provider)
        {
            this.provider = provider
                ?? throw new ArgumentNullException("IServiceProvider");
        }
        /// <summary>
        /// integrationInfo is not null-checked here; it is passed straight to the proposal info
        /// import.
        /// </summary>
        public async Task<ImportFullProposalResult> ImportAsync(ProposalInfoPackage proposalInfoPackage,
            IntegrationInfo integrationInfo,
            ImportFullProposalPackageCollection packages,
            ImportFullProposalSharedInfo sharedInfo,
            bool includeEstimates)
        {
            if (proposalInfoPackage == null)
            {
                throw new ArgumentNullException("ProposalInfoPackage");
            }
            if (packages == null)
            {
                throw new ArgumentNullException("PackageCollection");
            }
            if (sharedInfo == null)
            {
                throw new ArgumentNullException("SharedInfo");
            }
            IImportProposalInfoPackageService proposalInfoService = provider
                .GetService<IImportProposalInfoPackageService>();
            ImportedProposalDataResult importedProposalData = await proposalInfoService
                .ImportAsync(proposalInfoPackage,
                    integrationInfo,
                    sharedInfo);
            ImportFullProposalResult result = new ImportFullProposalResult();
            // Report
            EntityId reportId = EntityId.NextId();
            ImportReport report = ImportReport.Factory.Create(reportId,
                importedProposalData.Proposal.Id,
                importedProposalData.Proposal.Name);
            foreach (IDomainEventRecorder recorder in importedProposalData.GetRecorders())
            {
                foreach (DomainEvent @event in recorder.GetEvents())
                {
                    result.Recorder.Record(@event);
                }
            }
            IImportFullProposalPackageService packageService = provider
                .GetService<IImportFullProposalPackageService>();
            // Shared by all package calls so each can add the breakdown structures it imports;
            // only the keys are saved below, and the bool values are not read in this method.
            Dictionary<ProposalBreakdownStructure, bool> totalPBSImported = new Dictionary<ProposalBreakdownStructure, bool>();
            int succeeded = 0;
            int failed = 0;
            foreach (ImportFullProposalPackage package in packages)
            {
                //process package
                var packageResult = await packageService.ImportAsync(package,
                    sharedInfo,
                    totalPBSImported,
                    importedProposalData,
                    report,
                    includeEstimates);
                foreach (IDomainEventRecorder recorder in packageResult.GetRecorders())
                {
                    foreach (DomainEvent @event in recorder.GetEvents())
                    {
                        result.Recorder.Record(@event);
                    }
                }
                // A package lands in one of WithExceptions, Succeeded or Failed, checked in that
                // order; a result with neither Success nor Failed set is not listed anywhere, yet
                // its task counts still go into the totals.
                if (packageResult.Success != null)
                {
                    if (packageResult.HasExceptions)
                    {
                        result.WithExceptions.Add(package);
                    }
                    else
                    {
                        result.Succeeded.Add(package);
                    }
                }
                else if (packageResult.Failed != null)
                {
                    result.Failed.Add(package);
                }
                // Task counts add up across packages: for two packages with 4 and 2 succeeded
                // tasks and 1 and 0 failed, the report gets 6 and 1.
                succeeded += packageResult.SucceededTasks;
                failed += packageResult.FailedTasks;
            }
            //Save
            IProposalBreakdownStructureRepository pbsRepository = provider
                .GetService<IProposalBreakdownStructureRepository>();
            // Saved only after every package has run, so an exception thrown by any package call
            // leaves no breakdown structure written.
            await pbsRepository.CreateBatchAsync(totalPBSImported.Keys);
            report.UpdateSucessTotal(succeeded);
            report.UpdateFailedTotal(failed);
            IImportReportRepository reportRepository = provider
                .GetService<IImportReportRepository>();
            reportRepository.Create(report);
            //import record
            foreach (DomainEvent @event in report.GetEvents())
            {
                // Report events go after the proposal and package events and before the completion
                // event.
                result.Recorder.Record(@event);
            }
            result.Id = reportId.Value;
            result.ProposalId = importedProposalData.Proposal.Id.Value;
            // The name for the completion event is built from the incoming package's name and
            // version, not read from the imported proposal.
            ProposalName proposalName = new ProposalName(proposalInfoPackage.ProposalInfo.Name,
                proposalInfoPackage.ProposalInfo.Version);
            result.Recorder.Record(new FullProposalImportCompleted(
                    importedProposalData.Proposal,
                    proposalName,
                    report
                ));
            return result;
        }
    }
}
