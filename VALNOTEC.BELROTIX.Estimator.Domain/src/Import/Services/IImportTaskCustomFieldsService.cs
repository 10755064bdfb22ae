/*
 * Declares one synchronous import step that takes the shared import data, a proposal id and that
 * proposal's general info and yields a sequence of task custom field definitions.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportTaskCustomFieldsService
    {
        IEnumerable<TaskCustomFieldDefinition> Import(ImportFullProposalSharedInfo sharedInfo, EntityId proposalId,
            ProposalGeneralInfo generalInfo);
    }
}
