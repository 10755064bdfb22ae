using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    /// <summary>
    /// A service for register Pro.Pricer estimator license.
    /// </summary>
    public sealed class RegisterLicenseService : IRegisterLicenseService
    {
        /// <summary>
        /// Returns a registration information based on registered key.
        /// </summary>
        /// <param name="key">Registered key.</param>
        /// <returns>Registration information.</returns>
        public RegistrationInfo Create(string key)
        {
            // Parses the key and derives the registration details from it; an invalid key surfaces
            // from the factory.
            var registration = BelroTixRegistration.ChangeBelroTixKey(ProPricerProductKey.Factory.Create(key));
            return registration;
        }
    }
}
