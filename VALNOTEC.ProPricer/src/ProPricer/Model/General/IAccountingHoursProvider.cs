/*
 * Returns nullable hours for a TimeFrame and exposes another provider of the same contract as
 * BaseProvider.
 */
using System;

using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    internal interface IAccountingHoursProvider
    {
        Double? GetHours(TimeFrame period);
        IAccountingHoursProvider BaseProvider { get; }
    }
}
