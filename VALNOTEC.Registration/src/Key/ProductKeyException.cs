/*
 * One exception type used for key parsing and registration storage, so callers can catch a single
 * type for both kinds of failure.
 */
using System;

namespace VALNOTEC.Registration.Key
{
    public class ProductKeyException : Exception
    {
        public ProductKeyException()
            : base()
        { }

        public ProductKeyException(string message)
            : base(message)
        { }

        public ProductKeyException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
