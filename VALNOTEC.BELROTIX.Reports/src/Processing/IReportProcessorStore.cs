namespace VALNOTEC.BELROTIX.Reports.Processing
{
    using System.Collections.Generic;

    /// <summary>
    /// Report processor store, which provides report processor.
    /// </summary>
    public interface IReportProcessorStore
    {
        /// <summary>
        /// Gets all report processors.
        /// </summary>
        /// <returns>
        /// An enumerable of <see cref="IReportProcessor"/>.
        /// </returns>
        IEnumerable<IReportProcessor> GetAll();
    }
}
