/*
 * Base exception for report errors. It carries an error code, the code's type and the source of
 * the error, and GetInfo flattens them into a transferable info object used for logging.
 */
namespace VALNOTEC.BELROTIX.Reports
{
    using System;

    public class ReportException : Exception
    {
        public ReportException(ReportErrorCode code, ReportErrorSource source, string message) :
            base(message)
        {
            this.Code = code;
            this.ErrorSource = source;
            // Computed once from the code's numeric range, so the type cannot drift from the code
            // later.
            this.CodeType = this.Code.GetCodeType();
        }

        public ReportErrorCode Code { get; }
        public ReportErrorCodeType CodeType { get; }
        public ReportErrorSource ErrorSource { get; }

        public ReportExceptionInfo GetInfo()
        {
            // At most one of IsError, IsWarning and IsValidation is true; all three are false for
            // codes of type Other.
            return new ReportExceptionInfo()
            {
                Code = this.Code,
                CodeText = this.Code.ToString(),
                Source = this.ErrorSource,
                SourceText = this.ErrorSource.ToString(),
                ErrorMessage = this.Message,
                IsError = this.CodeType == ReportErrorCodeType.Error,
                IsWarning= this.CodeType== ReportErrorCodeType.Warning,
                IsValidation = this.CodeType== ReportErrorCodeType.Validation
            };
        }

        /// <summary>
        /// One shared instance, returned by GetReportException for a null exception.
        /// </summary>
        public static readonly ReportException Unexpected = new ReportException(ReportErrorCode.Unexpected, ReportErrorSource.Other, "An unexpected error occurred.");
    }

    public class ReportExceptionInfo
    {
        public ReportErrorCode Code { get; set; }
        public string CodeText { get; set; }
        public ReportErrorSource Source { get; set; }
        public string SourceText { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsError { get; set; }
        public bool IsWarning { get; set; }
        public bool IsValidation { get; set; }
    }
}
