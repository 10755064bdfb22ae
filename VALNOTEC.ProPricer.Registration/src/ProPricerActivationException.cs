/*
 * Sealed exception for activation failures, with internal constructors, optionally wrapping the
 * underlying cause.
 */
using System;

namespace VALNOTEC.ProPricer.Registration
{
    public sealed class ProPricerActivationException : Exception
    {
        internal ProPricerActivationException(string message): base(message){}
        /// <summary>
        /// Preserves the originating failure as InnerException.
        /// </summary>
        internal ProPricerActivationException(string message, Exception innerException ): base(message, innerException){}
    }
}
