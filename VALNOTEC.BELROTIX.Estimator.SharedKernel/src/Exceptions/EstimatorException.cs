/*
 * Base for the application's exceptions. It routes Message through an overridable method so
 * subclasses can build the text when it is read.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions
{
    public abstract class EstimatorException : Exception
    {
        public EstimatorException() : base() { }
        public EstimatorException(string message) : base(message) { }

        public sealed override string Message => GetMessage();

        /// <summary>
        /// Returns the constructor's message, or the framework default when none was given.
        /// </summary>
        protected virtual string GetMessage() => base.Message;
    }
}
