/*
 * Deactivates the stored license offline and returns the deactivation code produced from the
 * stored registration and activation. The local records are deleted only once a non-empty code has
 * come back.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    public class DeactivateByCodeService : LicensingBaseService, IDeactivateByCodeService
    {
        private readonly IServiceProvider provider;

        public DeactivateByCodeService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<string> DeactivateAsync()
        {
            var licensingRepository = provider.GetService<ILicensingRepository>();
            IDeactivateLicenseByCodeService service = provider.GetService<IDeactivateLicenseByCodeService>();
            Registration registration = await licensingRepository.GetRegistrationAsync();
            Activation activation = await licensingRepository.GetActivationAsync();
            // Both stored records are converted with base-class helpers and handed to the
            // deactivation service in a single call.
            string code = service.Deactivate(GetRegistrationInfo(registration), GetActivationInfo(activation));
            if (!string.IsNullOrEmpty(code))
            {
                await licensingRepository.DeleteRegistration();
                await licensingRepository.DeleteActivation();
            }
            else
            {
                // A null or empty code means deactivation failed: the registration and activation
                // stay in place and a general Exception is thrown.
                throw new Exception(RegistrationStrings.LicenseNotDeactivated);
            }
            return code;
        }
    }
}
