using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    /// <summary>
    /// Представляет результат, который описывает обработанный пакет полного расчета предложения в системе и загрузку данных, которая закончилась неуспешно.
    /// </summary>
    public sealed class FullProposalPackageFailResult : FullProposalPackageResult
    {
        /// <summary>
        /// Both the package and the reason go to the base class unchanged; being this type is what
        /// marks the package as failed.
        /// </summary>
        public FullProposalPackageFailResult(
            ImportFullProposalPackage package,
            string reason)
            : base(package, reason)
        { }
    }
}
