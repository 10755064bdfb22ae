/*
 * Append-only storage of EstimateDTO items, each given a new Guid Id when it is added.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal
{
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.Core;
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;
    public sealed class EstimateDataStorageCollection : DataStorageCollection<EstimateDTO>
    {
        public EstimateDataStorageCollection()
        {
        }
    }
}
