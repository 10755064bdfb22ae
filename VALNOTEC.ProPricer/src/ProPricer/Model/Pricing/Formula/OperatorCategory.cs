/*
 * Lists three operator categories; Logical is 0, so it is the default.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    public enum OperatorCategory
    {
        Logical,

        Comparison,

        Math,
    }
}
