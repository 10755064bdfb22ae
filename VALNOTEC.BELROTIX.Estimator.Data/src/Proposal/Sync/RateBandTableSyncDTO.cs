/*
 * Describes a rate band table for sync; each element names its rate band, rate type and band type
 * and carries rate info.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
    public class RateBandElementSyncDTO
    {
        public StandardName RateBand;

        public StandardText Description;

        public StandardName RateType;

        public StandardName BandType;

        public RateInfoSyncDTO RateInfo;
    }

    public class RateBandTableSyncDTO
    {
        public StandardName Name;

        public StandardText Description;

        public bool IsOverride;

        /// <summary>
        /// Starts as an empty list, unlike Elements on RateBandTableSnapshot.
        /// </summary>
        public IList<RateBandElementSyncDTO> Elements = new List<RateBandElementSyncDTO>();
    }
}
