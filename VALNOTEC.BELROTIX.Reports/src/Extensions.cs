/*
 * Classifies report error codes into types, normalises any exception into a ReportException, and
 * logs report errors at a level chosen by their type. Plain exceptions are logged as errors
 * together with their stack.
 */
namespace VALNOTEC.BELROTIX.Reports
{
    using Microsoft.Extensions.Logging;
    using System;

    public static class Extensions
    {
        /// <summary>
        /// Buckets by numeric value: above 300 is Validation, 201 to 300 is Warning, 101 to 200 is
        /// Error, and 100 or below is Other. For example, 250 gives Warning and exactly 300 also
        /// gives Warning.
        /// </summary>
        public static ReportErrorCodeType GetCodeType(this ReportErrorCode source)
        {
            var errorCode = (int)source;

            if (errorCode > 300)
            {
                return ReportErrorCodeType.Validation;
            }

            if (errorCode > 200)
            {
                return ReportErrorCodeType.Warning;
            }

            if (errorCode > 100)
            {
                return ReportErrorCodeType.Error;
            }

            return ReportErrorCodeType.Other;
        }

        public static ReportException GetReportException(this Exception exception, ReportErrorCode defaultCode, ReportErrorSource defaultSource)
        {
            // A null exception yields the shared Unexpected instance from the single-argument
            // overload, so exception.Message is only read for a non-null, non-report exception.
            return exception.GetReportException() ?? new ReportException(defaultCode, defaultSource, exception.Message);
        }

        /// <summary>
        /// Returns null for an ordinary exception so that callers can tell it apart from report
        /// errors; a null exception maps to Unexpected.
        /// </summary>
        public static ReportException GetReportException(this Exception exception)
        {
            if (exception == null)
            {
                return ReportException.Unexpected;
            }

            if (exception is ReportException reportEx)
            {
                return reportEx;
            }

            return null;
        }

        public static void LogReportException(this ILogger logger, Exception source)
        {
            var reportEx = source.GetReportException();

            if (reportEx != null)
            {
                var info = reportEx.GetInfo();
                // The doubled braces survive interpolation as {0}, {1} and {2}, which the logger
                // fills positionally from the three arguments.
                var messageTemplate = $"An error occurred in {{0}}. Error code: {{1}}. Error Message: {{2}}";

                // Only Warning-type codes drop to warning level; Error, Validation and Other codes
                // are all logged as errors.
                if (info.IsWarning)
                {
                    logger.LogWarning(messageTemplate, info.SourceText, info.CodeText, info.ErrorMessage);
                    return;
                }

                logger.LogError(messageTemplate, info.SourceText, info.CodeText, info.ErrorMessage);

                return;
            }

            logger.LogError(source, source.Message);
        }
    }
}
