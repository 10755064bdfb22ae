/*
 * Activates a registration from a response string and an algorithm string, and returns an
 * ActivationInfo.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface IActivateLicenseByCodeService
    {
        ActivationInfo Activate(RegistrationInfo registration, string response, string algorithm);
    }
}
