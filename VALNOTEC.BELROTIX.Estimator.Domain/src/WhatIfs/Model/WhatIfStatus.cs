/*
 * Four outcome codes numbered from 1, so default zero names no member.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model
{
    public enum WhatIfStatus
    {
        NoChange = 1,
        InternalChange = 2,
        Success = 3,
        Error = 4
    }
}
