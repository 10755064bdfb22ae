/*
 * Registers a license key and, for key types that need it, activates it online against a string
 * built from the database server and name. A new or changed key replaces the stored registration
 * and clears any stored activation. An unchanged key is only checked for expiry. Services are
 * resolved from the injected provider on each call.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    public class ActivateOnLineService : LicensingBaseService, IActivateOnLineService
    {
        private readonly IServiceProvider provider;

        public ActivateOnLineService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task ActivateOnLineAsync(string key)
        {
            var licensingRepository = provider.GetService<ILicensingRepository>();
            var registrationService = provider.GetService<IRegisterLicenseService>();
            var activationService = provider.GetService<IActivateLicenseOnLineService>();
            var currentRegistration = await licensingRepository.GetRegistrationAsync();
            var currentActivation = await licensingRepository.GetActivationAsync();
            // Stays null for Demo and absolute-time keys, which are registered without an
            // activation record.
            ActivationInfo activation = null;

            if (currentRegistration == null || currentRegistration.Key != key)
            {
                RegistrationInfo registration = registrationService.Create(key);
                // This is the reverse of the by-code rule: an absolute-time key whose
                // ExpirationDate equals DateTime.MinValue cannot be activated online.
                if (registration.KeyType == KeyType.AbsoluteTimeRestriction.GetName() &&
                    registration.ExpirationDate == DateTime.MinValue)
                {
                    throw new InvalidOperationException(RegistrationStrings.InvalidLicenseMethod);
                }
                if (registration.KeyType != KeyType.Demo.GetName() &&
                    registration.KeyType != KeyType.AbsoluteTimeRestriction.GetName())
                {
                    DBInfo dbInfo = licensingRepository.GetDBInfo();
                    activation = activationService.Activate(registration,
                        string.Format(RegistrationStrings.AlgorithmFormat, dbInfo.ServerName, dbInfo.DBName));
                }

                if (currentRegistration != null)
                {
                    await licensingRepository.DeleteRegistration();
                }
                await licensingRepository.CreateRegistration(GetRegistration(registration));
                // The old activation is deleted even when no new one is created, so switching to a
                // Demo key leaves a registration with no activation.
                if (currentActivation != null)
                {
                    await licensingRepository.DeleteActivation();
                }
                if (activation != null)
                {
                    await licensingRepository.CreateActivation(GetActivation(activation));
                }
            }
            else if (currentRegistration.Expired)
            {
                // The key matches the stored registration here. An expired registration raises an
                // error, and a valid one leaves everything as it is.
                throw new InvalidOperationException(RegistrationStrings.Registration_KeyExpired);
            }
        }
    }
}
