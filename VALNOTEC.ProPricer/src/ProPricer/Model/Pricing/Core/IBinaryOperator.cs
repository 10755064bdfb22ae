/*
 * Operator with two Expression operands; it extends IOperator, which supplies the OperatorInfo.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal interface IBinaryOperator : IOperator
    {
        Expression FirstOperand { get; }

        Expression SecondOperand { get; }
    }
}
