/*
 * Gets the currency change service from an edit client and fetches an exchange rate through it.
 * The result tells whether a real conversion is needed, and non-positive rates are rejected.
 */
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Handlers
{
    public static class Extensions
    {
        internal static bool GetCurrencyChangeHandler(this IEditClient source, out ICurrencyChangeHandler handler)
        {
            return (handler = source.GetService<ICurrencyChangeHandler>()) != null;
        }

        internal static bool GetExchangeRate(this ICurrencyChangeHandler handler, Currency from, Currency to, out double rate, double? defaultRate = null)
        {
            // defaultRate falls back to 1 when not given. A returned rate of exactly 1 means there
            // is nothing to convert, so the method returns false.
            rate = handler.GetExchangeRate(from, to, defaultRate ?? 1);
            if (rate == 1) return false;
            if (rate <= 0) throw new ProPricerException(BOExceptionMessage.CurrencyExchangeRateNotValid);
            return true;
        }
    }
}
