/*
 * Lists the If, Else and EndIf keyword kinds; If is 0, so it is the default.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    public enum KeywordType
    {
        If,

        Else,

        EndIf,
    }
}
