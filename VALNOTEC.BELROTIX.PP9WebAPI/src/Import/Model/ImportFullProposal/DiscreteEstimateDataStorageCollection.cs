/*
 * Append-only storage of DiscreteEstimateDTO items; each Add creates and initializes a new item
 * with its own Id.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal
{
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.Core;
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;
    public sealed class DiscreteEstimateDataStorageCollection : DataStorageCollection<DiscreteEstimateDTO>
    {
        public DiscreteEstimateDataStorageCollection()
        {
        }
    }
}
