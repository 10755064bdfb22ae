/*
 * Declares an asynchronous step that processes one AliasInfo for a ResourceIdentity. It receives
 * the running list of alias Guids and the PBS resource aliases as IList references shared with the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IProcessTaskAliasService
    {
        Task<ProcessTaskAliasResult> Process(AliasInfo aliasInfo, ResourceIdentity identity,  IList<Guid> aliasIds, IList<ResourceAlias> pbsAliases);
    }
}
