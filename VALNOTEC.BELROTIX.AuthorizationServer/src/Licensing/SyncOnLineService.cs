/*
 * Online counterpart of SyncByCodeService, with the same steps but no response argument. It loads
 * the registration and activation from the licensing repository and converts them to info objects.
 * IValidateLicenseOnLineService validates them, and the entities are rebuilt from those objects
 * and saved, registration first.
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
    public class SyncOnLineService : LicensingBaseService, ISyncOnLineService
    {
        private readonly IServiceProvider provider;

        public SyncOnLineService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task SyncAsync()
        {
            // Resolved per call from the provider; GetService returns null for an unregistered
            // service.
            var licensingRepository = provider.GetService<ILicensingRepository>();
            var validateService = provider.GetService<IValidateLicenseOnLineService>();

            RegistrationDO registration = await licensingRepository.GetRegistrationAsync();
            ActivationDO activation = await licensingRepository.GetActivationAsync();

            var ri = GetRegistrationInfo(registration);
            var ai = GetActivationInfo(activation);

            // An exception thrown here ends the sync before anything is written.
            validateService.Validate(ri, ai);

            // Entities come from the info objects after validation, so any changes Validate made
            // to them are persisted.
            registration = GetRegistration(ri);
            activation = GetActivation(ai);

            await licensingRepository.UpdateRegistration(registration);
            await licensingRepository.UpdateActivation(activation);
        }
    }
}
