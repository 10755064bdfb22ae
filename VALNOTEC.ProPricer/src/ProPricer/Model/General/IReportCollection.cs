using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>
    /// A collection of reports loaded for a single report type. Elements can be looked up by id or
    /// by name, and a lookup returns null when nothing matches.
    /// </summary>
    public interface IReportCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IReport {
        /// <summary>Defines the filter used to load object.</summary>
        ReportType ReportType { get; }

        /// <summary>Retrieves the report with the given entity id within this collection.</summary>
        /// <param name="id">The id of the report to find.</param>
        /// <returns>The report with the given id found, if any; null otherwise.</returns>
        TObject Find(EntityId id);

        /// <summary>Retrieves the report with the given name within this collection.</summary>
        /// <param name="name">The name of the report to find.</param>
        /// <returns>The report with the given name found, if any; null otherwise.</returns>
        TObject Find(string name);
    }
}
