/*
 * Creates new ids as random Guids and exposes the empty Guid.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils
{
    public static class IdGenerator
    {
        public static readonly Guid Empty = Guid.Empty;

        public static Guid NextId() => Guid.NewGuid();
    }
}
