/*
 * Resolves one incoming task alias against the aliases already on the breakdown structure and
 * rejects an alias id that repeats within the same task. A name is generated first, then matched
 * against the existing aliases; on a match the incoming alias is rebound to the existing id and
 * flagged as imported. The caller's aliasIds list is shared across calls for one task and grows
 * with each accepted alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportFullProposalProcessTaskAliasService : IImportFullProposalProcessTaskAliasService
    {
        public ImportFullProposalProcessTaskAliasService()
        {
        }

        public ImportFullProposalProcessTaskAliasResult Process(
            ImportFullProposalAliasInfo aliasInfo,
            ResourceIdentity identity,
            IList<Guid> aliasIds,
            IList<ResourceAlias> pbsAliases)
        {
            // Already imported
            bool imported = false;
            // The loop below compares against AliasName, so the name has to be generated before
            // matching.
            aliasInfo.GenerateAliasName(pbsAliases, identity);
            foreach (ResourceAlias pbsAlias in pbsAliases)
            {
                if (pbsAlias.Name.Equals((StandardName)aliasInfo.AliasName))
                {
                    aliasInfo.Update(pbsAlias.Id);
                    imported = true;
                    break;
                }
            }
            // This check runs after the match, so it sees the id as left by Update.
            if (aliasIds.Contains(aliasInfo.Id))
            {
                return new ImportFullProposalProcessTaskAliasResult("Duplicated alias Id found in same task");
            }
            aliasIds.Add(aliasInfo.Id);
            return new ImportFullProposalProcessTaskAliasResult(aliasInfo, imported);

        }
    }
}
