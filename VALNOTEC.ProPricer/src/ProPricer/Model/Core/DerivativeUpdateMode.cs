/*
 * Update modes for derivatives: Full, or a first pass and a second pass.
 */
namespace VALNOTEC.ProPricer.Model.Core
{
    internal enum DerivativeUpdateMode
    {
        Full,
        FirstPass,
        SecondPass
    }
}
