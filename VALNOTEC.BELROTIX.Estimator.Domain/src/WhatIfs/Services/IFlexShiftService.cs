/*
 * Declares one async call taking a Proposal and FlexShiftParameters and yielding a
 * FlexShiftProcessResult.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
    public interface IFlexShiftService
    {
        Task<FlexShiftProcessResult> FlexShiftAsync(Proposal proposal, FlexShiftParameters parameters);
    }
}
