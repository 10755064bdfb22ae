/*
 * Exposes one read-only nullable Double, so callers must handle the null case.
 */
using System;

using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IActualDefaultRateProvider
    {
        Double? ActualDefaultRate { get; }
    }
}
