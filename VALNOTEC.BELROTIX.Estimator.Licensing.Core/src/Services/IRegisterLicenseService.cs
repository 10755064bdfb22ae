/*
 * Creates a RegistrationInfo from a key string.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface IRegisterLicenseService
    {
        RegistrationInfo Create(string key);
    }
}
