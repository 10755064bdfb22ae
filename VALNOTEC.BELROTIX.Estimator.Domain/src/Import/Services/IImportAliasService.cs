/*
 * Async import of one AliasInfo into a Proposal. It takes caller-owned lists of Guid alias ids and
 * ResourceAlias entries, which the implementation may read or extend.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportAliasService
    {
        Task<ImportAliasResult> ImportAsync(AliasInfo alias, Proposal proposal, IList<Guid> aliasIds,
            IList<ResourceAlias> pbsAliases);
    }
}
