/*
 * Append-only storage of FullProposalAliasDTO items, each given a new Guid Id when it is added.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal
{
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.Core;
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;
    public sealed class AliasDataStorageCollection : DataStorageCollection<FullProposalAliasDTO>
    {
        public AliasDataStorageCollection()
        {
        }
    }
}
