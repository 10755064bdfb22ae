/*
 * Declares one async call, Process, taking a Proposal and ResourceChangesParameters and yielding a
 * ResourceChangesProcessResult.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
    public interface IResourceChangesService
    {
        Task<ResourceChangesProcessResult> Process(Proposal proposal, ResourceChangesParameters parameters);
    }
}
