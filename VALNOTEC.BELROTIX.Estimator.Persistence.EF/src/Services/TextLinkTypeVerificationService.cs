/*
 * Decides whether a proposal's custom field text link type may change by checking the database for
 * existing non-empty content. CanUpdate returns true only when no matching content row is found,
 * and it reads without change tracking.
 */
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Services
{
    public class TextLinkTypeVerificationService : BaseContextProvider, ITextLinkTypeVerificationService
    {
        public TextLinkTypeVerificationService(EstimatorDatabaseContext context) : base(context)
        {
        }

        public async Task<bool> CanUpdate(EntityId proposal, TaskCustomFieldTextLink newLinkType)
        {
            // This is a one-byte array holding the space character. Content equal to it is not
            // counted as existing content.
            var empty = new byte[] { System.Convert.ToByte(' ') };

            // Switching to PBS checks the proposal's breakdown structure content; every other
            // link type checks task content.
            if (newLinkType == TaskCustomFieldTextLink.PBS)
            {
                // Only BOE-type breakdown structure content counts here, and it must also have a
                // non-null, positive Size.
                return !await Context.PBSContentSet.AsNoTracking().Include(p => p.ProposalBreakdownStructureData)
                     .AnyAsync(
                     t =>
                            t.ProposalBreakdownStructureData.ProposalDataId == proposal.Value
                         && t.Type == (int)ContentType.BOE
                         && t.Size != null
                         && t.Size > 0
                         && t.Content != empty);
            }

            // For example, one task under the proposal with Size 10 and content other than the
            // single space makes AnyAsync true, so CanUpdate returns false.
            return !await Context.TaskContentSet.AsNoTracking().Include(t => t.TaskData)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .AnyAsync(
                t => t.TaskData.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                    && t.Size != null
                    && t.Size > 0
                    && t.Content != empty);
        }
    }
}
