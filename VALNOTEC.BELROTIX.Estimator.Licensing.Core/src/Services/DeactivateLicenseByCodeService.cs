using System;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    /// <summary>
    /// A service for deactivating the license using an deactivation code.
    /// </summary>
    public class DeactivateLicenseByCodeService : IDeactivateLicenseByCodeService
    {
        /// <summary>
        /// Service provider.
        /// </summary>
        private IServiceProvider provider;

        /// <summary>
        /// Creates a new instance of the <see cref="DeactivateLicenseByCodeService"/> class.
        /// </summary>
        /// <param name="provider">An <see cref="IServiceProvider"/> instance that will resolve instances in demand.</param>
        public DeactivateLicenseByCodeService(IServiceProvider provider)
        {
            // The provider supplies the activation code used to produce the deactivation
            // challenge.
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }

        /// <summary>
        /// Deactivate an CYTENIA trading estimator license by code.
        /// </summary>
        /// <param name="registration">Registration information.</param>
        /// <param name="activation">Activation information.</param>
        /// <returns>The Deactivation code.</returns>
        public string Deactivate(RegistrationInfo registration, ActivationInfo activation)
        {
            if(registration == null)
            {
                throw new ArgumentNullException("registration");
            }

            if(activation == null)
            {
                throw new ArgumentNullException("activation");
            }

            var key = ProPricerProductKey.Factory.Create(registration.Key);
            var code = provider.GetService<ProPricerActivationCode>();

            // The stored content is passed in so that the license loads as activated;
            // DeactivateByCode throws otherwise.
            var license = new ProPricerActivation(key,activation.Content,registration,activation.Algorithm);

            // The challenge must be built before the license content is cleared, because it is
            // derived from the still-active license.
            code.Initialize(license, CodeProcessType.Deactivation);
            license.DeactivateByCode();
            // The caller needs this challenge key to confirm the deactivation outside the program.
            return code.ChallengeKey;
        }
    }
}
