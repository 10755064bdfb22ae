/*
 * Activates a license key offline with a response code. It runs only when the supplied key differs
 * from the stored registration. The key is parsed and checked for a license type that allows code
 * activation. It is then activated against a string built from the database server and name, and
 * the stored registration and activation are replaced. Services are pulled from the injected
 * provider on each call instead of being held in fields.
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
    public class ActivateByCodeService : LicensingBaseService, IActivateByCodeService
    {
        private readonly IServiceProvider provider;

        public ActivateByCodeService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task ActivateByCodeAsync(string key, string responseCode)
        {
            var licensingRepository = provider.GetService<ILicensingRepository>();
            var registrationService = provider.GetService<IRegisterLicenseService>();
            var activationService = provider.GetService<IActivateLicenseByCodeService>();
            var currentRegistration = await licensingRepository.GetRegistrationAsync();
            var currentActivation = await licensingRepository.GetActivationAsync();

            // This is also true when nothing is registered yet, because a null registration yields
            // a null key. When the key matches the stored one, the call returns without doing
            // anything.
            if (currentRegistration?.Key != key)
            {
                RegistrationInfo registrationInfo = registrationService.Create(key);
                // Code activation is refused for Demo keys and for absolute-time keys that carry a
                // real expiration date. An absolute-time key passes only when its ExpirationDate
                // is DateTime.MinValue.
                bool isAbsoluteTimeRestriction = registrationInfo.KeyType == KeyType.AbsoluteTimeRestriction.GetName() &&
                    registrationInfo.ExpirationDate == DateTime.MinValue;

                if (registrationInfo.KeyType == KeyType.Demo.GetName() ||
                    (registrationInfo.KeyType == KeyType.AbsoluteTimeRestriction.GetName() && !isAbsoluteTimeRestriction))
                {
                    throw new InvalidOperationException(RegistrationStrings.InvalidLicenseMethod);
                }

                DBInfo dbInfo = licensingRepository.GetDBInfo();
                // Activation runs before anything is deleted, so if it throws, the stored
                // registration and activation are left unchanged.
                ActivationInfo activation = activationService.Activate(registrationInfo, responseCode,
                    string.Format(RegistrationStrings.AlgorithmFormat, dbInfo.ServerName, dbInfo.DBName));

                // Old records are removed before new ones are written. The registration is
                // replaced first, then the activation.
                if (currentRegistration != null)
                {
                    await licensingRepository.DeleteRegistration();
                }
                await licensingRepository.CreateRegistration(GetRegistration(registrationInfo));
                if (currentActivation != null)
                {
                    await licensingRepository.DeleteActivation();
                }
                await licensingRepository.CreateActivation(GetActivation(activation));
            }
        }
    }
}
