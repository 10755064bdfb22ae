/*
 * Activates a registration from an algorithm string alone, and returns an ActivationInfo.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface IActivateLicenseOnLineService
    {
        ActivationInfo Activate(RegistrationInfo registration, string algorithm);
    }
}
