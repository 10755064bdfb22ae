/*
 * Lists three base options; Explicit is 0, so it is the default value.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    public enum FormulaBaseOptions
    {
        Explicit,
        None,
        All,
    }
}
