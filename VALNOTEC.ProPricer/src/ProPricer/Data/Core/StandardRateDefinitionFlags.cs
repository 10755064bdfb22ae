/*
 * Flag set for standard rate definitions: Default is zero, meaning no flags, and NoDefaultRate is
 * bit 0.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core
{
    [Flags]
    internal enum StandardRateDefinitionFlags
    {
        Default = 0x0,
        NoDefaultRate = 0x1,
    }
}
