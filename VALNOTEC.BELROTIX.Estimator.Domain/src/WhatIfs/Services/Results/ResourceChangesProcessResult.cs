/*
 * Records, for each line item of a resource-changes what-if, the amounts before and after the
 * change and the resource estimates involved, gathered under one proposal and an optional date
 * range. ResourceChangesProcessResult holds the items, dropping nulls and items already listed,
 * and derives HasChanges (any status other than NoChange) and HasErrors (any Error) from them.
 * Each ResourceChangesItemResult starts at NoChange with previous and current totals of zero for
 * four rate types; callers accumulate into those totals, register estimates by Id, and finish with
 * Success or Error, where Error resets both sets of totals to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results
{
    public sealed class ResourceChangesProcessResult
    {
        #region Constructor(s)

        public ResourceChangesProcessResult(Proposal proposal, DateTime? startDate = null, DateTime? endDate = null)
        {
            Proposal = proposal;
            Items = new List<ResourceChangesItemResult>();
            StartDate = startDate;
            EndDate = endDate;
        }

        #endregion

        #region Properties

        public Proposal Proposal { get; private set; }

        public DateTime? StartDate { get; }

        public DateTime? EndDate { get; }

        public bool HasChanges => Items.Any(i => i.Status != WhatIfStatus.NoChange);

        public bool HasErrors => Items.Any(i => i.Status == WhatIfStatus.Error);

        public List<ResourceChangesItemResult> Items { get; private set; }

        public void Add(ResourceChangesItemResult item)
        {
            if (item == null)
                return;

            // ResourceChangesItemResult defines no Equals of its own, so this checks reference
            // equality: the same instance is skipped, but two separate items with identical
            // settings are both kept.
            if (Items.Contains(item))
                return;

            Items.Add(item);
        }

        #endregion
    }

    public sealed class ResourceChangesItemResult
    {
        #region Static variables

        /// <summary>
        /// These four names are the only keys placed in both amount maps, so they are the only rate
        /// types whose amounts can be accumulated.
        /// </summary>
        public static readonly StandardName RateTypeHours = new StandardName("Hours");
        public static readonly StandardName RateTypeUnits = new StandardName("Units");
        public static readonly StandardName RateTypeCost = new StandardName("Cost");
        public static readonly StandardName RateTypeNull = new StandardName("Input");

        #endregion

        #region Methods

        /// <summary>
        /// Clear runs before the Add calls because Dictionary.Add throws on an existing key; this
        /// lets Error call the method again and leave exactly these four keys at zero.
        /// </summary>
        private void InitializeRateTypeAmounts()
        {
            PreviousRateTypeAmounts.Clear();
            PreviousRateTypeAmounts.Add(RateTypeHours, 0.0);
            PreviousRateTypeAmounts.Add(RateTypeUnits, 0.0);
            PreviousRateTypeAmounts.Add(RateTypeCost, 0.0);
            PreviousRateTypeAmounts.Add(RateTypeNull, 0.0);

            CurrentRateTypeAmounts.Clear();
            CurrentRateTypeAmounts.Add(RateTypeHours, 0.0);
            CurrentRateTypeAmounts.Add(RateTypeUnits, 0.0);
            CurrentRateTypeAmounts.Add(RateTypeCost, 0.0);
            CurrentRateTypeAmounts.Add(RateTypeNull, 0.0);
        }

        /// <summary>
        /// A rate type that is not one of the keys is dropped without error; otherwise the amount
        /// is summed, so adding 8 and then 4 to Hours leaves Hours at 12.
        /// </summary>
        public void AddPreviousRateTypeAmount(StandardName rateType, double amount)
        {
            if (!PreviousRateTypeAmounts.ContainsKey(rateType))
                return;

            PreviousRateTypeAmounts[rateType] += amount;
        }

        public void AddCurrentRateTypeAmount(StandardName rateType, double amount)
        {
            if (!CurrentRateTypeAmounts.ContainsKey(rateType))
                return;

            CurrentRateTypeAmounts[rateType] += amount;
        }

        /// <summary>
        /// The first estimate registered under an Id is kept, and later estimates with the same Id
        /// are ignored.
        /// </summary>
        public void AddResourceEstimate(ResourceEstimate estimate)
        {
            if (Estimates.ContainsKey(estimate.Id))
                return;

            Estimates[estimate.Id] = estimate;
        }

        #endregion

        #region Constructor(s)

        public ResourceChangesItemResult(ResourceChangesParameterLineItem settings)
        {
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));

            PreviousRateTypeAmounts = new Dictionary<StandardName, double>();
            CurrentRateTypeAmounts = new Dictionary<StandardName, double>();
            Estimates = new Dictionary<EntityId, ResourceEstimate>();

            // Must follow creation of the two maps, since it clears and fills them.
            InitializeRateTypeAmounts();

            Status = WhatIfStatus.NoChange;
        }

        #endregion

        #region Properties

        public ResourceChangesParameterLineItem Settings { get; }

        public Dictionary<StandardName, double> PreviousRateTypeAmounts { get; private set; }

        public Dictionary<StandardName, double> CurrentRateTypeAmounts { get; private set; }

        public Dictionary<EntityId, ResourceEstimate> Estimates { get; private set; }

        public WhatIfStatus Status { get; private set; }

        public string Message { get; private set; }

        /// <summary>
        /// Clears any earlier message but keeps the accumulated amounts and registered estimates.
        /// </summary>
        public void Success()
        {
            Status = WhatIfStatus.Success;
            Message = null;
        }

        /// <summary>
        /// Resetting the totals discards every amount added so far, so an item in error reports
        /// zero before and after; the registered estimates remain.
        /// </summary>
        public void Error(string message)
        {
            Status = WhatIfStatus.Error;
            Message = message;

            InitializeRateTypeAmounts();
        }

        #endregion
    }
}
