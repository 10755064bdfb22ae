namespace VALNOTEC.BELROTIX.Reports.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Represents a report data schema service.
    /// </summary>
    public interface IReportDataSchemaService
    {
        /// <summary>
        /// Gets data schemas.
        /// </summary>
        /// <returns>
        /// A dictionary with key is the name of a report model and value is data schema.
        /// </returns>
        Dictionary<string, object> GetAll();
    }
}
