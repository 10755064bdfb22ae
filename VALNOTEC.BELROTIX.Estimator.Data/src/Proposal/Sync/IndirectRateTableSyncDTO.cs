/*
 * Describes an indirect rate table for sync, with elements for each indirect pool and, within
 * them, rates for each indirect element keyed by period date.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
    public class IndirectRateElementSyncDTO
    {
        public StandardName IndirectPool;

        public StandardText Description;

        /// <summary>
        /// An IEnumerable with no initializer, so it is null until assigned, while Elements on the
        /// table starts as an empty list.
        /// </summary>
        public IEnumerable<IndirectRateInfoSyncDTO> RateInfo;
    }

    public class IndirectRateInfoSyncDTO
    {
        public StandardName IndirectElement;

        /// <summary>
        /// Keyed by DateTime, so each period holds at most one rate entry.
        /// </summary>
        public Dictionary<DateTime, RateInfoValueSyncDTO> Rates;
    }

    public class IndirectRateTableSyncDTO
    {
        public StandardName Name;

        public StandardText Description;

        public StandardName Timescale;

        public OptionalName AssetTableName;

        public string AlgorithmData;

        public string TotalPriceElementName;

        public bool IsOverride;
        
        public IList<IndirectRateElementSyncDTO> Elements = new List<IndirectRateElementSyncDTO>();
    }
}
