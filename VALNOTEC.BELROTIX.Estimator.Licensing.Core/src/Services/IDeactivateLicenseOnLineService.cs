/*
 * Deactivates a registration and its activation, and returns nothing.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface IDeactivateLicenseOnLineService
    {
        void Deactivate(RegistrationInfo registration, ActivationInfo activation);
    }
}
