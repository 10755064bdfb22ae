/*
 * Extends IAccessor's VariableName with a ParameterInfo.
 */
using VALNOTEC.ProPricer.Model.Pricing.Formula;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal interface IParameterAccessor : IAccessor
    {
        ParameterInfo Parameter { get; }
    }
}
