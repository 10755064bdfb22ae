/*
 * Copies a PBS's SOW onto a target PBS under a fresh id from EntityId.NextId. The SOW repository
 * is resolved from the provider for each call. It then stores the new SOW and copies the source
 * SOW's content into it, in that order. The new SOW is returned.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using ValueObjects = VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CopyPBSSOWService : ICopyPBSSOWService
    {
        private readonly IServiceProvider provider;

        public CopyPBSSOWService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));

        }

        public async Task<PBSSOW> CopyAsync(PBSSOW source, ValueObjects.EntityId targetPBS)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            if (targetPBS == null)
            {
                throw new ArgumentNullException(nameof(targetPBS));
            }

            var pbsSOWRepository = provider.GetService<IPBSSOWRepository>();
            
            var pbsSOW = PBSSOW.Factory.CopyFrom(source, ValueObjects.EntityId.NextId(), targetPBS);
            // The new SOW must be stored before the source content is copied across to it.
            await pbsSOWRepository.CreateAsync(pbsSOW);           
            await pbsSOWRepository.CopyContentAsync(source, pbsSOW);

            return pbsSOW;
        }
               
    }
}
