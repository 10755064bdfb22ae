/*
 * Defines the numeric report error codes, the category bases they are offset from, and the source
 * an error is attributed to; exceptions such as GroupReaderNotFoundException pass a code and a
 * source together.
 */
namespace VALNOTEC.BELROTIX.Reports {
    /// <summary>
    /// Codes are offset by their type's base. For example, Unexpected is 101, NotFound 202 and
    /// NoDataToPrint 302.
    /// </summary>
    public enum ReportErrorCode {

        Unexpected = (int)ReportErrorCodeType.Error + 1,
        /// <summary>
        /// Each member counts up by one from Unexpected, so Unauthorized is 102 and FailLogin 106.
        /// </summary>
        Unauthorized,
        Integrity,
        GenericException,
        AccessDenied,
        FailLogin,

        NotFound = (int)ReportErrorCodeType.Warning + 2,

        ParameterValidation = (int)ReportErrorCodeType.Validation + 1,
        NoDataToPrint

    }

    public enum ReportErrorCodeType {

        Other = 0,
        Error = 100,
        Warning = 200,
        Validation = 300

    }

    public enum ReportErrorSource {

        /// <summary>
        /// Sources have no explicit values, so Definition is 0 and DataSource is 9.
        /// </summary>
        Definition,
        Model,
        Schema,
        RuntimeData,
        Parameter,
        Authorization,
        Other,
        Server,
        Web,
        DataSource

    }
}
