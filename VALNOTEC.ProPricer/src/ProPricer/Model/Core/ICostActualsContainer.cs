/*
 * Contract that exposes cost actuals by reference, so callers can change the buffer in place
 * instead of a copy.
 */
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICostActualsContainer
    {
        ref CostActualBuffer CostActuals { get; }
    }
}
