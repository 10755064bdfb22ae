using System;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{

    /// <summary>
    /// A service for validating licenses by code. 
    /// </summary>
    public sealed class ValidateLicenseByCodeService : IValidateLicenseByCodeService
    {
        /// <summary>
        /// Service provider.
        /// </summary>
        private IServiceProvider provider;

        /// <summary>
        /// Create a service instance.
        /// </summary>
        /// <param name="provider">An <see cref="IServiceProvider"/> instance that will resolve instances in demand.</param>
        public ValidateLicenseByCodeService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }

        /// <summary>
        /// Validates an CYTENIA Trading Estimator license by applying an activation code.
        /// </summary>
        /// <param name="registration">Registration information.</param>
        /// <param name="activation">Activation information.</param>
        /// <param name="response">The refresh code.</param>
        public void Validate(RegistrationInfo registration, ActivationInfo activation, string response)
        {
            if (registration == null)
            {
                throw new ArgumentNullException("registration");
            }

            if (activation == null)
            {
                throw new ArgumentNullException("activation");
            }

            // The stored content goes into the rebuilt activation so that RefreshLicenseByCode
            // sees an activated license.
            var activation1 = new ProPricerActivation(ProPricerProductKey.Factory.Create(registration.Key), 
						      activation.Content, registration, activation.Algorithm);
            var code = provider.GetService<ProPricerActivationCode>();
            // The code must hold the refresh response before validation; ValidateEditionCode and
            // ValidateCode read it.
            code.SetResponseRefreshCode(response);
            
            if(!activation1.RefreshLicenseByCode(code))
            {
                throw new BelroTixActivationException(String.Format("{0} {1}",
                    RegistrationStrings.LicenseNotSync, activation1.LastErrorDescription));
            }

            // The caller's ActivationInfo is updated in place, so the caller must persist it for
            // the refreshed license to survive.
            if(activation.Content != activation1.Content)
            {
                activation.Content = activation1.Content;
            }
        }
    }
}
