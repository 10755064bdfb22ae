/*
 * Async import of a PackageCollection, with its shared info, into the proposal with the given id.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public interface IImportService
    {
        Task<ImportResult> ImportAsync(PackageCollection packages, SharedInfo sharedInfo,
            EntityId proposal);
    }
}
