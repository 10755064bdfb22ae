/*
 * Syncs external resource custom fields into a library after checking that none of their names is
 * already used by a local resource custom field of the library's proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncResourceFieldService : ISyncResourceFieldService
    {
        private readonly IServiceProvider provider;

        public SyncResourceFieldService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task Sync(ResourceFieldLibrary library, IEnumerable<ResourceFieldSyncDTO> source)
        {
            if (library == null) throw new ArgumentNullException(nameof(library));

            // The repository is fetched from the provider on each call.
            var lfRepository = provider.GetService<ILocalResourceCustomFieldRepository>();

            // Every name is checked before library.Sync runs, so the first clash throws and leaves
            // the library unchanged. A null source throws here when the loop starts.
            foreach (var rf in source)
            {
                if (await lfRepository.ExistsAsync(library.Proposal, new LocalResourceCustomFieldName(rf.Name.Value)))
                {
                    throw new InvalidOperationException("Can't add an External Resource Custom Field with same name as Local Resource Custom Field");
                }
            }

            library.Sync(source);
        }
    }
}
