/*
 * Validates a registration and its activation without a response string, and returns nothing.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface IValidateLicenseOnLineService
    {
        void Validate(RegistrationInfo registration, ActivationInfo activation);
    }
}
