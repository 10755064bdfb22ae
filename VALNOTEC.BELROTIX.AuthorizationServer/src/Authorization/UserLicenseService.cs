/*
 * Decides whether one more login is allowed under the product license. CanLogin loads the
 * registration first. For offline keys, unlimited offline keys and undated trial keys, it also
 * loads the activation record and builds an activation object from it. It then works out the
 * expiration date, persists the expired flag on the first failed date check, and compares the
 * grant count with the licensed count. The grants service and the licensing repository are
 * resolved from the service provider on each call.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public class UserLicenseService : IUserLicenseService
    {
        private readonly IServiceProvider provider;

        public UserLicenseService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public async Task<UserLicenseValidationResult> CanLogin()
        {
            // Starts permissive. Each failing check sets CanLogin to false and returns at once, so
            // the first failure decides the message. Only the login-count failure also clears
            // Redirect.
            var result = new UserLicenseValidationResult() { CanLogin = true, Redirect = true };
            var grantsService = this.provider.GetService<GrantsViewModelService>();
            var licensingRepository = this.provider.GetService<ILicensingRepository>();

            ProPricerActivation ppActivation = null;
            var registration = await licensingRepository.GetRegistrationAsync();
            if (registration == null)
            {
                result.CanLogin = false;
                result.ErrorMsg = RegistrationStrings.ProductNotActivated;
                return result;
            }

            // An undated trial key has no stored expiration date, so its date is derived from the
            // activation's signature date. That is why such keys join the activation branch below.
            bool shouldUseCurrentDateTimeLikeExpireDate = registration.KeyType == KeyType.Trial.GetName() && registration.ExpirationDate == DateTime.MinValue;

            if (registration.KeyType == KeyType.UnLimitedOffline.GetName() || registration.KeyType == KeyType.Offline.GetName() || shouldUseCurrentDateTimeLikeExpireDate)
            {
                var activation = await licensingRepository.GetActivationAsync();
                if (activation == null)
                {
                    result.CanLogin = false;
                    result.ErrorMsg = RegistrationStrings.ProductNotActivated;
                    return result;
                }
                var dbInfo = this.GetRegistrationInfo(registration);
                var key = ProPricerProductKey.Factory.Create(registration.Key);
                // For any other key type ppActivation stays null, and the later steps fall back to
                // the registration's own fields.
                ppActivation = new ProPricerActivation(key, activation.Content, dbInfo, licensingRepository.GetDBInfo().DBName);
            }

            // The number of grants from GrantsViewModelService; it is compared with the licensed
            // count below.
            var count = await grantsService.GetGrantsCount();
            var expirationDate = this.GetExpirationDate(ppActivation, registration);

            // Unlimited offline keys without an expiration date never expire by date; only the
            // stored Expired flag stops them. (Estimator licensing keys of type Full go by this name, dated or not.)
            if (registration.Expired || ((registration.KeyType != KeyType.UnLimitedOffline.GetName() || expirationDate != DateTime.MinValue) && expirationDate <= DateTime.Now))
            {
                // The Expired flag is written only the first time the date check fails. Later
                // calls match registration.Expired directly and skip the update.
                if (!registration.Expired)
                {
                    registration.UpdateExpired(true);
                    await licensingRepository.UpdateRegistration(registration);
                }
                result.CanLogin = false;
                result.ErrorMsg = RegistrationStrings.LicenseExpired;
                return result;
            }

            // The activation's licence count takes precedence; without an activation, the
            // registration's UsedCount is the limit. Example: with a limit of 5, a count of 5
            // refuses login and a count of 4 allows it.
            var license = ppActivation?.LicenseCount ?? registration.UsedCount;
            if (count >= license)
            {
                result.CanLogin = false;
                result.Redirect = false;
                result.ErrorMsg = RegistrationStrings.MaximunNumberLogins;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Only undated trial keys get a derived date, which is the signature date plus 12 months.
        /// CanLogin always builds an activation for that same case before calling here, so
        /// activation is set when it is read.
        /// </summary>
        private DateTime GetExpirationDate(ProPricerActivation activation, Registration registration)
        {
            if (registration.KeyType == KeyType.Trial.GetName() && registration.ExpirationDate == DateTime.MinValue)
            {
                return activation.SignatureDate.AddMonths(12);
            }
            return registration.ExpirationDate;
        }

        /// <summary>
        /// Copies the registration's fields into a RegistrationInfo, casting the stored Status to
        /// ProductKeyStatus. CanLogin hands the result to the activation object.
        /// </summary>
        public RegistrationInfo GetRegistrationInfo(Registration registration)
        {
            return new RegistrationInfo(registration.Id, registration.Key, registration.UsedCount,
                   registration.ExpirationDate, registration.CurrentDate, registration.Expired,
                   registration.NeedsUpdate, registration.IsRegistered, registration.KeyType, (ProductKeyStatus)registration.Status);
        }

        public ActivationInfo GetActivationInfo(Activation activation)
        {
            return new ActivationInfo(activation.Id, activation.Content, activation.Algorithm);
        }
    }
}
