/*
 * Deactivates the stored license online and then removes it locally. The repository and the
 * deactivation service are resolved from the provider on each call. The saved registration and
 * activation are loaded and converted to the core info types by the base class. They are passed to
 * the deactivation service, and then both local records are deleted.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    public class DeactivateOnLineService : LicensingBaseService, IDeactivateOnLineService
    {
        private readonly IServiceProvider provider;

        public DeactivateOnLineService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task DeactivateAsync()
        {
            ILicensingRepository licensingRepository = provider.GetService<ILicensingRepository>();
            IDeactivateLicenseOnLineService service = provider.GetService<IDeactivateLicenseOnLineService>();

            Registration registration = await licensingRepository.GetRegistrationAsync();
            Activation activation = await licensingRepository.GetActivationAsync();

            service.Deactivate(GetRegistrationInfo(registration), GetActivationInfo(activation));

            // Local records are deleted only after Deactivate returns, so if it throws, the
            // registration and activation stay stored.
            await licensingRepository.DeleteRegistration();
            await licensingRepository.DeleteActivation();
        }
    }
}
