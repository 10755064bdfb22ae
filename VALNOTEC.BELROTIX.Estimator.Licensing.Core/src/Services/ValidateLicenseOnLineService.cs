/*
 * Refreshes a saved license through the activation web service and writes the refreshed license
 * content back into the caller's ActivationInfo. It rebuilds a ProPricerActivation from the
 * registration key and the stored content and algorithm, and reports any failure as an exception.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{

    /// <summary>
    /// A service for validating estimator license on line.
    /// </summary>
    public sealed class ValidateLicenseOnLineService : IValidateLicenseOnLineService
    {
        /// <summary>
        /// Validates an CYTENIA Trading Estimator license on line.
        /// </summary>
        /// <param name="registration">Registration information.</param>
        /// <param name="activation">Activation information.</param>
        public void Validate(RegistrationInfo registration, ActivationInfo activation)
        {
            if (registration == null)
            {
                throw new ArgumentNullException("registration");
            }

            if (activation == null)
            {
                throw new ArgumentNullException("activation");
            }

            var activation1 = new ProPricerActivation(ProPricerProductKey.Factory.Create(registration.Key), 
                                          activation.Content, registration,  activation.Algorithm);

            // RefreshLicenseOnline throws unless the loaded license is activated and was not
            // activated by code. It returns false when the service refresh fails, including for a
            // deactivated installation.
            if(!activation1.RefreshLicenseOnline())
            {
                throw new BelroTixActivationException(String.Format("{0} {1}",RegistrationStrings.LicenseNotSync,
                                                activation1.LastErrorDescription));
            }
           
            if(activation.Content != activation1.Content)
            {
                // The caller's object is updated in place, so later loads use the refreshed
                // content; Algorithm is left unchanged.
                activation.Content = activation1.Content;
            }
        }
    }
}
