/*
 * Deactivates a registration and its activation, and returns a string result.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface IDeactivateLicenseByCodeService
    {
        string Deactivate(RegistrationInfo registration, ActivationInfo activation);
    }
}
