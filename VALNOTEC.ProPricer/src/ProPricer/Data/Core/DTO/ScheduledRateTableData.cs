/*
 * Adds nothing to RateTableData but gives scheduled rate tables a data type of their own.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class ScheduledRateTableData : RateTableData
    {
        internal ScheduledRateTableData()
        {
        }
    }
}
