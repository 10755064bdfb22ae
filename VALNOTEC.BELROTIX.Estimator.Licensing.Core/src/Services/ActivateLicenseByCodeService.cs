using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    /// <summary>
    /// A service for activating the license by activation code.
    /// </summary>
    public sealed class ActivateLicenseByCodeService : IActivateLicenseByCodeService
    {
        /// <summary>
        /// Service provider.
        /// </summary>
        private IServiceProvider provider;

        /// <summary>
        /// Creates a new instance of the <see cref="ActivateLicenseByCodeService"/> class.
        /// </summary>
        /// <param name="provider">An <see cref="IServiceProvider"/> instance that will resolve instances in demand.</param>
        public ActivateLicenseByCodeService(IServiceProvider provider)
        {
            // The provider is kept so that a ProPricerActivationCode can be resolved each time
            // Activate is called.
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }

        /// <summary>
        /// Activates the PRO.PRICER Estimator by a activation code that we should get in demand.
        /// </summary>
        /// <param name="registration">Registration info.</param>
        /// <param name="response">The activation code.</param>
        /// <param name="algorithm">The production algorithm to generate the activation.</param>
        /// <returns>The activation information. If the activation fails, an exception will be thrown.</returns>
        public ActivationInfo Activate(RegistrationInfo registration, string response, string algorithm)
        {
            if(registration == null)
            {
                throw new ArgumentNullException(nameof(registration));
            }
            // A null content argument means the activation starts from whatever license file is on
            // disk.
            var activation = new ProPricerActivation(ProPricerProductKey.Factory.Create(registration.Key),
                                         null, registration, algorithm);
            // The code instance comes from the provider, so its lifetime and any state shared with
            // the challenge service depend on how that type is registered.
            var code = provider.GetService<ProPricerActivationCode>();
            code.SetResponseActivationCode(response);

            // ActivateByCode throws for an already activated license or an invalid code; a false
            // result is turned into an exception that carries the error text.
            if (!activation.ActivateByCode(code))
            {
                throw new BelroTixActivationException(String.Format("{0} {1}",RegistrationStrings.LicenseNotActivated,
                                                                            activation.LastErrorDescription));
            }
            // Each successful activation gets a new entity id along with the content and
            // identifier algorithm that now hold.
            return new ActivationInfo(EntityId.NextId(), activation.Content, activation.Algorithm);
        }
    }
}
