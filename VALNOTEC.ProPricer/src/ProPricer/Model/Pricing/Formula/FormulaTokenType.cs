/*
 * Token categories for formula text, from whitespace and punctuation to literals and input, output
 * and temporary variables; Unknown is 0, so it is the default.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    public enum FormulaTokenType
    {
        Unknown,

        Whitespace,

        LeftParenthesis,

        RightParenthesis,

        ListSeparator,

        Comment,

        Operator,

        Keyword,

        Function,

        TextLiteral,

        IntegerLiteral,

        DecimalLiteral,

        InputVariable,

        OutputVariable,

        TempVariable,
    }
}
