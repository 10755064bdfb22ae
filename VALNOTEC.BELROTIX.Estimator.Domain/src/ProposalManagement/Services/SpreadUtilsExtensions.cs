/*
 * Turns a sequence of period-index and value pairs into a list of SpreadValue, one per pair,
 * keeping the source order.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public static class SpreadUtilsExtensions
    {
        public static List<SpreadValue> ConvertToSpreadValue(this IEnumerable<KeyValuePair<int, double>> source)
        {
            return new List<SpreadValue>(
                collection: InternalEnumerable(source));

            // The list constructor enumerates this iterator straight away, so the source is read
            // once at call time and not lazily later.
            IEnumerable<SpreadValue> InternalEnumerable(IEnumerable<KeyValuePair<int, double>> sourceEnumerable)
            {
                foreach (var item in sourceEnumerable)
                {
                    yield return new SpreadValue(item.Key, item.Value);
                }
            }
        }
    }
}
