/*
 * Describes a direct rate table for sync. Elements name their resource, type, class, rate type,
 * pool, band and calendar with value objects instead of Ids. The table carries its indirect and
 * rate band tables as sync objects too.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync
{
    public class DirectRateElementSyncDTO
    {
        public StandardName Resource;

        public StandardText Description;

        public StandardName ResourceType;

        /// <summary>
        /// OptionalName, like IndirectPool, RateBand and AccountingCalendar, while Resource,
        /// ResourceType and RateType use StandardName.
        /// </summary>
        public OptionalName ResourceClass;

        public StandardName RateType;

        public OptionalName IndirectPool;

        public OptionalName RateBand;

        public OptionalName AccountingCalendar;

        public Int16 BTLPosition;

        /// <summary>
        /// Resource fields as a string-to-string dictionary, null until assigned.
        /// </summary>
        public Dictionary<string, string> ResourceFields;

        public RateInfoSyncDTO RateInfo;

    }

    public class DirectRateTableSyncDTO
    {
        public StandardName Name;

        public StandardText Description;

        public IndirectRateTableSyncDTO IndirectRateTable;

        public RateBandTableSyncDTO RateBandTable;

        public IList<DirectRateElementSyncDTO> Elements = new List<DirectRateElementSyncDTO>();
    }
}
