/*
 * Formula node that has start and end tokens and a DataType, and dispatches to a visitor through
 * Accept.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula.Core
{
    internal interface IExpressionNode
    {
        TokenInfo Start { get; }

        TokenInfo End { get; }

        DataType DataType { get; }

        void Accept(FormulaNodeVisitor visitor);
    }
}
