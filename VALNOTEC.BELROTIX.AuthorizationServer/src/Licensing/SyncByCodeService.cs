/*
 * Syncs the stored licence registration and activation against a response string. It loads both
 * from the licensing repository and converts them to info objects through LicensingBaseService
 * helpers. IValidateLicenseByCodeService then validates those objects against the response, and
 * the entities are rebuilt from the same objects and saved, registration first.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using ActivationDO = VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model.Activation;
using RegistrationDO = VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model.Registration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    public class SyncByCodeService : LicensingBaseService, ISyncByCodeService
    {
        private readonly IServiceProvider provider;

        public SyncByCodeService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task SyncAsync(string response)
        {
            // Both services are resolved from the provider on every call rather than injected;
            // GetService returns null when a service is not registered.
            var licensingRepository = provider.GetService<ILicensingRepository>();
            var validateService = provider.GetService<IValidateLicenseByCodeService>();

            RegistrationDO registration = await licensingRepository.GetRegistrationAsync();
            ActivationDO activation = await licensingRepository.GetActivationAsync();

            var ri = GetRegistrationInfo(registration);
            var ai = GetActivationInfo(activation);

            // If Validate throws, the method stops here and neither update below runs.
            validateService.Validate(ri, ai, response);

            // Rebuilt from ri and ai after Validate, so the state those objects hold after
            // validation is what gets saved.
            registration = GetRegistration(ri);
            activation = GetActivation(ai);

            await licensingRepository.UpdateRegistration(registration);
            await licensingRepository.UpdateActivation(activation);
        }
    }
}
