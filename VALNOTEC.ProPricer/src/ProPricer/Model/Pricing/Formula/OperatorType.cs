/*
 * Lists fourteen operator kinds, with implicit values from 0 (Not) to 13 (LessOrEqual).
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    public enum OperatorType
    {
        Not,

        And,

        Or,

        Plus,

        Minus,

        Multiply,

        Divide,

        Power,

        Equal,

        NotEqual,

        Greater,

        GreaterOrEqual,

        Less,

        LessOrEqual,
    }
}
