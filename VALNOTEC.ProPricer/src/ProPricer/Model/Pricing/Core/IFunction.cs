/*
 * Pairs a FunctionInfo with an array of Expression arguments.
 */
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal interface IFunction
    {
        FunctionInfo Info { get; }

        Expression[] Arguments { get; }
    }
}
