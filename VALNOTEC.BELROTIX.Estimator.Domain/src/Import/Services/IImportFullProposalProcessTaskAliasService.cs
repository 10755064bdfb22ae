/*
 * Processes one alias for a given ResourceIdentity, working against the caller's lists of alias
 * Guids and ResourceAlias entries, and returns a result object.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportFullProposalProcessTaskAliasService
    {
        ImportFullProposalProcessTaskAliasResult Process(ImportFullProposalAliasInfo aliasInfo,
            ResourceIdentity identity, IList<Guid> aliasIds, IList<ResourceAlias> pbsAliases);
    }
}
