/*
 * Exception for registration failures that only this assembly can create, holding a message and
 * optionally a wrapped inner exception.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    public sealed class BelroTixRegistrationException : Exception
    {
        internal BelroTixRegistrationException(string message) : base(message) { }
        internal BelroTixRegistrationException(string message, Exception innerException) : 
            base(message, innerException) { }
    }
}
