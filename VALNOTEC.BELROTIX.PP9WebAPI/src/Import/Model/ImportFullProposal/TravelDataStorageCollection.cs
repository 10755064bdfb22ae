/*
 * Append-only storage of FullProposalTravelDTO items, each given a new Guid Id when it is added.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal
{
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.Core;
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;
    public sealed class TravelDataStorageCollection : DataStorageCollection<FullProposalTravelDTO>
    {
        public TravelDataStorageCollection()
        {
        }
    }
}
