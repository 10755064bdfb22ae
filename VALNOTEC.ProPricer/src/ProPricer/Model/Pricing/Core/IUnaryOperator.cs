/*
 * Operator with a single Expression operand; it extends IOperator.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal interface IUnaryOperator : IOperator
    {
        Expression Operand { get; }
    }
}
