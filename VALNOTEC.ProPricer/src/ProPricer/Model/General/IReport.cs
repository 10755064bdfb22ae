using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>
    /// A stored report that belongs to a category and is built from a particular kind of source.
    /// </summary>
    public interface IReport : IBusinessObject, IStandardObject, IIdProvider {
        /// <summary>Defines the category of this object.</summary>
        ReportCategory Category { get; }

        /// <summary>Defines the source type of this object.</summary>
        SourceType SourceType { get; }

        /// <summary>Defines the report type for the current report.</summary>
        new ReportType ReportType { get; }
    }
}
