/*
 * Pairs the mappings given for one proposal import with a new, empty ImportDataStorage created per
 * context; outside code can read both but not reassign them.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.Import.Model;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Services
{
    public sealed class ImportProposalContext
    {
        public ImportProposalContext(ImportProposalMappings mappings)
        {
            Storage = new ImportDataStorage();
            Mappings = mappings;
        }

        public ImportProposalMappings Mappings { get; private set; }

        public ImportDataStorage Storage { get; private set; }
    }
}
