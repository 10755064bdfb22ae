/*
 * Read-only source of a single RateType value.
 */
using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IActualRateTypeProvider
    {
        RateType ActualRateType { get; }
    }
}
