/*
 * Lists four function kinds; Base is 0, so it is the default.
 */
namespace VALNOTEC.ProPricer.Model.Pricing.Formula
{
    public enum FunctionType
    {
        Base,

        Round,

        Power,

        ResourceField,
    }
}
