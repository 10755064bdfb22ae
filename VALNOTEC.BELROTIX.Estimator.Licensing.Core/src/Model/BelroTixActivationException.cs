/*
 * Sealed exception with a message and optional cause; its internal constructors let only this
 * assembly create it.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    public sealed class BelroTixActivationException : Exception
    {
        internal BelroTixActivationException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Keeps the underlying failure reachable through InnerException.
        /// </summary>
        internal BelroTixActivationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
