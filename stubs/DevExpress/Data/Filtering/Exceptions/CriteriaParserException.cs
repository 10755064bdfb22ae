// Stands in for DevExpress.Data.Filtering.Exceptions.CriteriaParserException (DevExpress.Data).
using System;

namespace DevExpress.Data.Filtering.Exceptions
{
    public class CriteriaParserException : Exception
    {
        /// <summary>
        /// No Line or Column here, unlike the DevExpress exception.
        /// </summary>
        public CriteriaParserException(string message) : base(message)
        {
        }
    }
}
