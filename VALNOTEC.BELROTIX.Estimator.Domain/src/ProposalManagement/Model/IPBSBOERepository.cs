/*
 * Persistence contract for a PBS's BOE record, found by proposal, PBS or id. Its content is
 * loaded, updated and copied separately from the record. UpdateAsync takes only the content
 * object.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IPBSBOERepository : IRepository
    {
        Task<IEnumerable<PBSBOE>> FindAllAsync(Guid proposal);
        Task<PBSBOE> FindByPBSAsync(Guid pbsId);
        Task<PBSBOE> FindByIdAsync(Guid id);
        System.Threading.Tasks.Task CreateAsync(PBSBOE pbsBOE);
        System.Threading.Tasks.Task UpdateAsync(PBSBOEContent content);
        Task<PBSBOEContent> LoadAsync(PBSBOE pbsBOE);
        System.Threading.Tasks.Task CopyContentAsync(PBSBOE source, PBSBOE target);
    }
}
