using System;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    /// <summary>
    /// A service for activation the CYTENIA trading estimator on line.
    /// </summary>
    public sealed class ActivateLicenseOnLineService : IActivateLicenseOnLineService
    {
        /// <summary>
        /// Activates the CYTENIA Trading estimator using the Internet.
        /// </summary>
        /// <param name="registration">Product registration.</param>
        /// <param name="algorithm">The production algorithm to generate the activation.</param>
        public ActivationInfo Activate(RegistrationInfo registration, string algorithm)
        {     
            // The exception carries no parameter name, unlike the other services.
            if(registration == null)
            {
                throw new ArgumentNullException();
            }

            // The activation is built with no stored content, so only the license file on disk
            // decides whether it already counts as activated.
            var activation = new ProPricerActivation(ProPricerProductKey.Factory.Create(registration.Key),
						     null, registration, algorithm);
            // ActivateOnline throws if the license is already active or was activated by code; a
            // false result becomes an exception here.
            if(!activation.ActivateOnline())
            {
                throw new BelroTixActivationException(String.Format("{0} {1}",RegistrationStrings.LicenseNotActivated,
                                            activation.LastErrorDescription));
            }
            return new ActivationInfo(EntityId.NextId(), activation.Content,activation.Algorithm);
        }
    }
}
