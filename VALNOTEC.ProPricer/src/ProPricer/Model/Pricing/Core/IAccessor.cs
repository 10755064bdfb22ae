/*
 * Internal contract that exposes a variable name; IParameterAccessor extends it.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal interface IAccessor
    {
        string VariableName { get; }
    }
}
