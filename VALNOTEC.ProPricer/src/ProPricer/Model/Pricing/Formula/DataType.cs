/*
 * Flag values 1, 2 and 4 combine, so Text | Numeric = 6; no member has the value 0.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    [System.Flags]
    public enum DataType
    {
        Boolean = 1,

        Text = 2,

        Numeric = 4,
    }
}
