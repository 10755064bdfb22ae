using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Представляет результат, который описывает обработанный пакет полного расчета предложения в системе и пропущенную загрузку данных.
    /// </summary>
    public sealed class FullProposalPackageSkipResult : FullProposalPackageResult
    {
        /// <summary>
        /// Same shape as the fail result; only the type tells a skipped package apart from a failed
        /// one.
        /// </summary>
        public FullProposalPackageSkipResult(
            ImportFullProposalPackage package,
            string reason)
            : base(package, reason)
        { }
    }
}
