/*
 * Defines two byte enums: the twelve month spans a fiscal year can cover, numbered 1 to 12, and
 * FiscalYearDefinition's two choices, FirstMonth 0 and LastMonth 1.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum FiscalStartMonth : byte
    {
        /// <summary>
        /// Value n starts the span at calendar month n, so OctThruSep is 10.
        /// </summary>
        JanThruDec = 1,
        FebThruJan = 2,
        MarThruFeb = 3,
        AprThruMar = 4,
        MayThruApr = 5,
        JunThruMay = 6,
        JulThruJun = 7,
        AugThruJul = 8,
        SepThruAug = 9,
        OctThruSep = 10,
        NovThruOct = 11,
        DecThruNov = 12
    }
    
    public enum FiscalYearDefinition : byte
    {
        FirstMonth,
        LastMonth
    }
}
