/*
 * Validates a registration and its activation against a response string, and returns nothing.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface IValidateLicenseByCodeService
    {
        void Validate(RegistrationInfo registration, ActivationInfo activation, string response);
    }
}
