// Stands in for com.softwarekey.Client.Licensing.LicenseError of the SoftwareKey licence client.
using System;

namespace com.softwarekey.Client.Licensing
{
    /// <summary>
    /// An error of the licence client: the client's own number and, where the licence server answered, its number.
    /// </summary>
    public class LicenseError
    {
        /// <summary>The licence file could not be read or did not verify.</summary>
        public const int ERROR_COULD_NOT_LOAD_LICENSE = 9001;

        /// <summary>A call to the licence server did not succeed.</summary>
        public const int ERROR_WEBSERVICE_CALL_FAILED = 9101;

        /// <summary>A response said to come from the licence server could not be verified.</summary>
        public const int ERROR_INVALID_SERVER_RESPONSE = 9102;

        /// <summary>The licence file could not be written.</summary>
        public const int ERROR_COULD_NOT_SAVE_LICENSE = 9201;

        /// <summary>Server number: the request or response did not verify.</summary>
        public const int SERVER_VERIFICATION_FAILURE = 5004;

        /// <summary>Server number: the document is not a valid one.</summary>
        public const int SERVER_INVALID_XML_DOCUMENT = 5024;

        public LicenseError()
            : this(0, 0)
        {
        }

        public LicenseError(int errorNumber, int extendedErrorNumber)
        {
            ErrorNumber = errorNumber;
            ExtendedErrorNumber = extendedErrorNumber;
        }

        public LicenseError(int errorNumber, Exception innerException)
            : this(errorNumber, 0)
        {
            InnerException = innerException;
        }

        public int ErrorNumber { get; private set; }

        public int ExtendedErrorNumber { get; private set; }

        public Exception InnerException { get; private set; }

        public string ErrorString
        {
            get
            {
                if (InnerException != null)
                {
                    return InnerException.Message;
                }

                switch (ErrorNumber)
                {
                    case 0:
                        return string.Empty;
                    case ERROR_COULD_NOT_LOAD_LICENSE:
                        return "The license file could not be loaded.";
                    case ERROR_WEBSERVICE_CALL_FAILED:
                        return "The license server could not be reached.";
                    case ERROR_INVALID_SERVER_RESPONSE:
                        return "The license server response could not be verified.";
                    case ERROR_COULD_NOT_SAVE_LICENSE:
                        return "The license file could not be saved.";
                    default:
                        return string.Format("License error {0} ({1}).", ErrorNumber, ExtendedErrorNumber);
                }
            }
        }

        public static string GetWebServiceErrorMessage(LicenseError error)
        {
            if (error == null || error.ExtendedErrorNumber == 0)
            {
                return error == null ? string.Empty : error.ErrorString;
            }

            return string.Format("The license server returned error {0}.", error.ExtendedErrorNumber);
        }
    }
}
