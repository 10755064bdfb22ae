/*
 * Has the same signature as ICurrencyChangeHandler.GetExchangeRate, so that method can be passed
 * as this delegate.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
    public delegate double ExchangeRateCallback(Currency fromCurrency, Currency toCurrency, double defaultRate);
}
