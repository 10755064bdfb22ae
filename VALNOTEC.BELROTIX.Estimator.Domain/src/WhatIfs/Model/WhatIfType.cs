/*
 * Two byte-backed kinds starting at 1; zero names no member.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
    public enum WhatIfType : byte
    {
        FlexShift = 1,
        ResourceChanges = 2
    }
}
