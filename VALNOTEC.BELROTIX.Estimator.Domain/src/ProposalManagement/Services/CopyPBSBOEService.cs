/*
 * Copies a PBS's BOE to a target PBS and returns the new BOE. The factory derives the copy from
 * the source with a fresh id and the target PBS. The repository is resolved per call, stores the
 * new BOE, and then copies the source's content into it.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using ValueObjects = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyPBSBOEService : ICopyPBSBOEService
    {
        private readonly IServiceProvider provider;

        public CopyPBSBOEService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        }

        public async Task<PBSBOE> CopyAsync(PBSBOE source, ValueObjects.EntityId targetPBS)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (targetPBS == null)
            {
                throw new ArgumentNullException(nameof(targetPBS));
            }

            var pbsBOERepository = provider.GetService<IPBSBOERepository>();
            
            var pbsBOE = PBSBOE.Factory.CopyFrom(source, ValueObjects.EntityId.NextId(), targetPBS);
            // The copy is created first, and only then is the source content copied into it.
            await pbsBOERepository.CreateAsync(pbsBOE);           
            await pbsBOERepository.CopyContentAsync(source, pbsBOE);

            return pbsBOE;
        }
               
    }
}
