/*
 * Persistence contract for a PBS's SOW record, found by proposal, PBS or id. Its content is
 * loaded, updated and copied apart from the record, and UpdateAsync takes only the content.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IPBSSOWRepository : IRepository
    {
        Task<IEnumerable<PBSSOW>> FindAllAsync(Guid proposal);
        Task<PBSSOW> FindByPBSAsync(Guid pbsId);
        Task<PBSSOW> FindByIdAsync(Guid id);
        System.Threading.Tasks.Task CreateAsync(PBSSOW pbsSOW);
        System.Threading.Tasks.Task UpdateAsync(PBSSOWContent content);
        Task<PBSSOWContent> LoadAsync(PBSSOW pbsSOW);
        System.Threading.Tasks.Task CopyContentAsync(PBSSOW source, PBSSOW target);
    }
}
