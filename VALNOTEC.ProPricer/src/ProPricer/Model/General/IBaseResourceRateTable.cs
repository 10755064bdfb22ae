/*
 * Currency-aware rate table that adds a settable BurdenRateTable and a settable MultiCurrency
 * flag.
 */
using System;

using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBaseResourceRateTable: IResourceRateTable, ICurrencyProvider
    {
        BurdenRateTable BurdenRateTable { get; set; }
        Boolean MultiCurrency { get; set; }
    }
}
