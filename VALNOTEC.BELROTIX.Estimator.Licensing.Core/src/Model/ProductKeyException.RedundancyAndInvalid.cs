using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    /// <summary>
    /// Product key is a redundancy key.
    /// </summary>
    public class RedundancyProductKeyException : Exception
    {
        /// <summary>
        /// Sets its own message returned by its own message property.
        /// </summary>
        public RedundancyProductKeyException()
            : base(null)
        {
        }

        /// <summary>
        /// Gets the message that describes the current exception.
        /// </summary>
        public sealed override string Message
        {
            get
            {
                return "The key entered is not valid.";
            }
        }
    }

    /// <summary>
    /// Product key is invalid because verification failed.
    /// </summary>
    public class InvalidProductKeyException : Exception
    {
        /// <summary>
        /// Sets its own message returned by its own message property.
        /// </summary>
        public InvalidProductKeyException() : base(null)
        {
        }

        /// <summary>
        /// Gets the message that describes the current exception.
        /// </summary>
        public sealed override string Message
        {
            get
            {
                return "Invalid product key, verification failed.";
            }
        }
    }
}
