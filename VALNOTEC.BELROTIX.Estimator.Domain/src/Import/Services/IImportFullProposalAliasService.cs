/*
 * Synchronous full-proposal counterpart of the alias import. It also receives the
 * ImportedProposalDataResult produced earlier and the caller's alias id and ResourceAlias lists.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalAliasService
    {
        ImportFullProposalAliasResult Import(ImportFullProposalAliasInfo alias, Proposal proposal,
            ImportedProposalDataResult importedData,
            IList<Guid> aliasIds, IList<ResourceAlias> pbsAliases);
    }
}
