/*
 * Deactivates a saved license through the activation web service. It rebuilds a
 * ProPricerActivation from the registration key and the stored activation content and algorithm,
 * asks it to deactivate online, and turns a false result into an exception.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    /// <summary>
    /// A service for deactivating a license on line.
    /// </summary>
    public sealed class DeactivateLicenseOnLineService : IDeactivateLicenseOnLineService
    {
        /// <summary>
        /// Deactivates a license on line.
        /// </summary>
        /// <param name="registration">Registration information.</param>
        /// <param name="activation">Activation information.</param>
        public void Deactivate(RegistrationInfo registration, ActivationInfo activation)
        {
            if(registration == null)
            {
                throw new ArgumentNullException("registration");
            }

            if(activation == null)
            {
                throw new ArgumentNullException("activation");
            }
            // The constructor loads the stored content, so IsActivated is already set here;
            // DeactivateOnline throws before contacting the service if the license is not
            // activated or was activated by code.
            var activation1 = new ProPricerActivation(ProPricerProductKey.Factory.Create(registration.Key), activation.Content,
                                          registration, activation.Algorithm);
            if(!activation1.DeactivateOnline())
            {
                // A false result means either the service refused, or the license still loads as
                // activated after its content was cleared.
                throw new BelroTixActivationException(String.Format("{0} {1}",RegistrationStrings.LicenseNotDeactivated,
                                                                activation1.LastErrorDescription));
            }
        }
    }
}
