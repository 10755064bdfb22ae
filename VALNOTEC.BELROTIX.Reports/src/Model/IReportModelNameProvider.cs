namespace VALNOTEC.BELROTIX.Reports.Model
{
    /// <summary>
    /// Represents interface that object impelemnt to provide report model name.
    /// </summary>
    public interface IReportModelNameProvider
    {
        /// <summary>
        /// Gets a report model name.
        /// </summary>
        string ModelName { get; }
    }
}
