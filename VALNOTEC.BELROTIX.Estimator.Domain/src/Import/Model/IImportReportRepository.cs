/*
 * Repository that only stores new ImportReport objects.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public interface IImportReportRepository : IRepository
    {
        void Create(ImportReport report);
    }
}
