/*
 * Pairs the import options passed in with a new, empty ImportFullDataStorage, so each context
 * starts with its own storage; only the constructor sets either property.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Services.ImportFullProposal
{
    public sealed class ImportFullProposalContext
    {
        public ImportFullProposalContext(ImportFullProposalInfo options)
        {
            this.Storage = new ImportFullDataStorage();
            this.ImportInfo = options;            
        }

        public ImportFullProposalInfo ImportInfo { get; private set; }

        public ImportFullDataStorage Storage { get; private set; }
    }
}
