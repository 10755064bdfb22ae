using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace VALNOTEC.ProPricer.General
{
    /// <summary>
    /// The base of the exceptions the model raises for conditions the user can act on.
    /// </summary>
    [Serializable]
    public class ProPricerException : Exception
    {
        public ProPricerException()
        {
        }

        public ProPricerException(string message)
            : base(message)
        {
        }

        public ProPricerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ProPricerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Formats exception messages in the culture of the user interface.
    /// </summary>
    public static class ExceptionMessage
    {
        public static string Format(string message, params object[] args)
        {
            return string.Format(CultureInfo.CurrentUICulture, message, args);
        }
    }
}
