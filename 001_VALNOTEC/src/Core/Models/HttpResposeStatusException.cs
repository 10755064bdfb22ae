using System;

namespace VALNOTEC.Core.Models
{
    /// <summary>
    /// Thrown for a reply whose status code is not the success code.
    /// </summary>
    public class HttpResposeStatusException : Exception
    {
        public HttpResposeStatusException(string statusCode, string statusMessage)
            : base(statusMessage)
        {
            StatusCode = statusCode;
        }

        public string StatusCode { get; }
    }
}
