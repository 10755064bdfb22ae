/*
 * License kinds a key can carry; KeyValidator rejects a key whose kind is Invalid (0).
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data
{
    public enum KeyLicenseType
    {
        Invalid = 0,
        Concurrent = 6,
        PrevFormatConcurrent = 7,
        Single = 8,
        PrevFormatSingle = 9,
    }
}
