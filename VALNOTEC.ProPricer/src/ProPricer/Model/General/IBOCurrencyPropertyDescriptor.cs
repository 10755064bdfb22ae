/*
 * Currency property descriptor that adds a separate actual-value read for each component.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOCurrencyPropertyDescriptor: IBOPropertyDescriptor<Currency>
    {
        Currency GetActualValue(IBOComponent component);
    }
}
