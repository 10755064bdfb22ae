/*
 * Pairs a ParameterInfo with the Expression that supplies its Value.
 */
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal interface IParameterAssignment
    {
        ParameterInfo Parameter { get; }

        Expression Value { get; }
    }
}
