/*
 * An Exception subclass with no added state; each constructor forwards to the matching base
 * constructor.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model
{
    public class ProductKeyException : Exception
    {
        public ProductKeyException()
        {
        }

        public ProductKeyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException, so callers can see the underlying
        /// failure.
        /// </summary>
        public ProductKeyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
