using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    /// <summary>
    /// Marks a client-side input problem, which the invoker turns into a BadRequest reply.
    /// </summary>
    public class IncomingDataException : Exception
    {
        public IncomingDataException(string message) : base(message) 
        {
        }

        public IncomingDataException(string handler, string message) : base(message)
        {
            Handler = handler;
        }

        /// <summary>
        /// Null when the failure happened before a handler name was known.
        /// </summary>
        public string Handler { get; private set; } 
    }
}
