/*
 * Flags in which None is 0, Full is 1 and SuppressZeroCost is 2, so setting both gives 3.
 */
using System;

using VALNOTEC.Core;
namespace VALNOTEC.ProPricer.Model.General
{
    [Flags]
    public enum BurdenBaseInfo
    { None, Full = 1, SuppressZeroCost = Full << 1 }
}
