/*
 * Internal three-member selector; its default zero value is Value.
 */
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal enum CurrencyComparison
    { Value, ActualValue, None }
}
