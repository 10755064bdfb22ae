/*
 * Collects the outcome of one flex-shift what-if run: the proposal with its earlier period, plus
 * per-task, per-resource-estimate and per-travel-estimate results. Callers feed it through Set and
 * the three Add overloads; each Add ignores null and any result whose Id is already listed, so the
 * first result for an item wins. The summary flags are recomputed on every read from the lists and
 * the proposal state: HasChanges accepts Success and InternalChange statuses,
 * HasOnlyRespreadChanges looks only at Success, and HasErrors combines ProposalError with each
 * result's HasError.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results
{
    public sealed class FlexShiftProcessResult
    {
        #region Constructor

        /// <summary>
        /// All lists start empty, so every flag below is false until Set or Add supplies something.
        /// </summary>
        public FlexShiftProcessResult(FlexShiftParameters parameters)
        {
            Parameters = parameters;
            Tasks = new List<TaskFlexShiftResult>();
            Estimates = new List<FlexShiftResourceEstimateResult>();
            TravelEstimates = new List<FlexShiftTravelEstimateResult>();
        }

        #endregion

        #region Properties

        public FlexShiftParameters Parameters { get; private set; }

        /// <summary>
        /// InternalChange counts as a change here, whereas HasOnlyRespreadChanges ignores it.
        /// </summary>
        public bool HasChanges => IsProposalChanged || HasTaskChanges || HasResourceEstimateChanges || HasTravelEstimateChanges;

        private bool HasTaskChanges => Tasks.Any(t => t.Status == WhatIfStatus.Success || t.Status == WhatIfStatus.InternalChange);

        private bool HasResourceEstimateChanges => Estimates.Any(e => e.Status == WhatIfStatus.Success || e.Status == WhatIfStatus.InternalChange);

        private bool HasTravelEstimateChanges => TravelEstimates.Any(e => e.Status == WhatIfStatus.Success || e.Status == WhatIfStatus.InternalChange);

        /// <summary>
        /// True when the proposal period is unchanged, no task reached Success, and at least one
        /// resource or travel estimate did; for example, one task at InternalChange and one
        /// estimate at Success gives true, while adding a task at Success makes it false.
        /// </summary>
        public bool HasOnlyRespreadChanges =>
            !IsProposalChanged
            && !Tasks.Any(t => t.Status == WhatIfStatus.Success)
            && (Estimates.Any(e => e.Status == WhatIfStatus.Success)
                || TravelEstimates.Any(e => e.Status == WhatIfStatus.Success));

        public bool HasErrors => !string.IsNullOrEmpty(ProposalError)
            || Tasks.Any(t => t.HasError)
            || Estimates.Any(t => t.HasError)
            || TravelEstimates.Any(t => t.HasError);

        public Proposal Proposal { get; private set; }

        public Period ProposalPreviousPeriod { get; private set; }

        public string ProposalError { get; private set; }

        /// <summary>
        /// The error is stored on every call, even when the proposal is then ignored; a null
        /// proposal, one without a period, or one equal to the proposal already held leaves
        /// Proposal and ProposalPreviousPeriod as they were.
        /// </summary>
        public void Set(Proposal proposal, Period previous, string error = null)
        {
            ProposalError = error;

            if (proposal == null || !proposal.HasPeriod || proposal == Proposal)
                return;

            Proposal = proposal;
            ProposalPreviousPeriod = previous;
        }

        /// <summary>
        /// Compares the proposal's current period with the one captured by Set; it stays false
        /// until Set has stored a proposal.
        /// </summary>
        public bool IsProposalChanged => Proposal != null && Proposal.Period != ProposalPreviousPeriod;

        public List<TaskFlexShiftResult> Tasks { get; private set; }

        public void Add(TaskFlexShiftResult result)
        {
            if (result == null)
                return;

            // The Id match keeps the first result for a task, and later results for the same task
            // are discarded without notice.
            if (Tasks.Exists(t => t.Id == result.Id))
                return;

            Tasks.Add(result);
        }

        public List<FlexShiftResourceEstimateResult> Estimates { get; private set; }

        public void Add(FlexShiftResourceEstimateResult result)
        {
            if (result == null)
                return;

            if (Estimates.Exists(e => e.Id == result.Id))
                return;

            Estimates.Add(result);
        }

        public List<FlexShiftTravelEstimateResult> TravelEstimates { get; private set; }

        public void Add(FlexShiftTravelEstimateResult result)
        {
            if (result == null)
                return;

            if (TravelEstimates.Exists(e => e.Id == result.Id))
                return;

            TravelEstimates.Add(result);
        }

        #endregion
    }
}
