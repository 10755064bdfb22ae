/*
 * Imports a whole proposal package by running the per-section import services in a fixed order and
 * collecting their results in one ImportedProposalDataResult. The proposal itself is imported
 * first, and its Id is passed to every later step. The integration-info result then supplies the
 * accounting calendar and resource field libraries that the general-info and custom-resource-field
 * steps need.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportProposalInfoPackageService : IImportProposalInfoPackageService
    {
        private readonly IServiceProvider provider;

        public ImportProposalInfoPackageService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        public async Task<ImportedProposalDataResult> ImportAsync(
            ProposalInfoPackage proposalPackage,
            IntegrationInfo integrationInfo,
            ImportFullProposalSharedInfo sharedInfo)
        {
            // All nine services are resolved from the provider on every call rather than held in
            // fields.
            IImportProposalInfoService importProposalInfoService = provider.GetService<IImportProposalInfoService>();
            IImportProposalTravelInfoService importProposalTravelInfoService = provider.GetService<IImportProposalTravelInfoService>();
            IImportProposalIntegrationInfoService importProposalIntegrationInfoService = provider.GetService<IImportProposalIntegrationInfoService>();
            IImportProposalGeneralInfoService importProposalGeneralInfoService = provider.GetService<IImportProposalGeneralInfoService>();
            IImportProposalNotesService importProposalNotesService =  provider.GetService<IImportProposalNotesService>();
            IImportProposalTextService importProposalTextService = provider.GetService<IImportProposalTextService>();
            IImportTaskCustomFieldsService importTaskCustomFieldsService = provider.GetService<IImportTaskCustomFieldsService>();
            IImportCustomResourceFieldsService importCustomResourceFieldsService = provider.GetService<IImportCustomResourceFieldsService>();
            IImportWorkflowService importWorkflowService = provider.GetService<IImportWorkflowService>();

            // Only the proposal step is awaited; the steps after it are synchronous and run one
            // after another in the order written.
            var result = new ImportedProposalDataResult()
            {
                Proposal = await importProposalInfoService.ImportAsync(proposalPackage.ProposalInfo)
            };

            // SourceData must be imported before general info and local custom fields, since both
            // read libraries from it.
            result.SourceData = importProposalIntegrationInfoService.Import(integrationInfo, result.Proposal.Id);
            result.TravelInfo = importProposalTravelInfoService.Import(proposalPackage.ProposalTravelInfo, result.Proposal.Id);

            result.GeneralInfo = importProposalGeneralInfoService.Import(proposalPackage.ProposalGeneralInfo, proposalPackage.ProposalDefaults, result.Proposal.Id, result.SourceData.AccountingCalendarLibrary);
            result.Notes = importProposalNotesService.Import(result.Proposal.Id);
            result.Text = importProposalTextService.Import(result.Proposal.Id);
            // Task custom fields take the general info built just above, so this line must stay
            // after the general-info import.
            result.TaskCustomFields = importTaskCustomFieldsService.Import(sharedInfo, result.Proposal.Id, result.GeneralInfo);
            result.LocalCustomFields = importCustomResourceFieldsService.Import(sharedInfo, result.Proposal.Id, result.SourceData.ResourceFieldLibrary);
            result.Workflow = importWorkflowService.Import(result.Proposal.Id);

            // The result is returned with every section filled in order. An exception from any
            // step ends the method before later steps run.
            return result;
        }
    }
}
