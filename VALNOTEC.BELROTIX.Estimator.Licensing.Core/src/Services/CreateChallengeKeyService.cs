using System;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    /// <summary>
    /// A service to create key challenges such as to request an activation code or a refresh code..
    /// </summary>
    public sealed class CreateChallengeKeyService : ICreateChallengeKeyService
    {
        /// <summary>
        /// Service provider.
        /// </summary>
        private IServiceProvider provider;

        /// <summary>
        /// Creates a service instance.
        /// </summary>
        /// <param name="provider">An <see cref="IServiceProvider"/> instance that will resolve instances in demand.</param>
        public CreateChallengeKeyService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException("provider");
        }
    
        /// <summary>
        /// Creates a challenge key.
        /// </summary>
        /// <param name="registrationKey">Registered key.</param>
        /// <param name="activation">Activation information.</param>
        /// <param name="type">Process type, as a string, such as activation or sync.</param>
        /// <param name="needsToActivate">Determines whether an activation challenge must be created again.</param>
        /// <returns>The challenge key.</returns>
        public string GetChallengeKey(string registrationKey, ActivationInfo activation,
                                            string type, bool needsToActivate)
        {
            // Parsing the type throws unless it names a CodeProcessType member exactly, since case
            // is not ignored.
            var key = ProPricerProductKey.Factory.Create(registrationKey);
            var registration = BelroTixRegistration.ChangeBelroTixKey(key);
            var processType = type.ToEnum<CodeProcessType>();

            // Evaluation keys, and SecureSite keys that have an expiration date, cannot request
            // codes.
            if (!CanCreateChallengeKey(registration))
            {
                throw new InvalidOperationException(RegistrationStrings.InvalidLicenseMethod);
            }

            // Activation requests start with no prior content; refresh and deactivation requests
            // reuse the stored content.
            var content = (processType != CodeProcessType.Activation)
                                    ? activation.Content
                                    : null;

            var activation1 = new ProPricerActivation(key, content, registration, activation.Algorithm);
            var code = provider.GetService<ProPricerActivationCode>();

            // The cached challenge is reused unless the key or process type has changed, or a new
            // activation challenge is asked for explicitly. When the code has no key, the
            // comparison with registrationKey fails and a new challenge is created.
            if ((code.Key?.Key != registrationKey) ||
                (code.ProcessType != processType ||
                (needsToActivate && processType == CodeProcessType.Activation)))
            {
                code.Initialize(activation1, processType);
            }

            return code.ChallengeKey;
        }

        /// <summary>
        /// Determines whether it'is possible to generate the challenge key.
        /// </summary>
        /// <param name="registration">Registration information.</param>
        /// <returns>True, if it's possible to generate the challenge key.</returns>
        private bool CanCreateChallengeKey(RegistrationInfo registration)
        {
            // A SecureSite key counts as non-expiring only when its expiration date is
            // DateTime.MinValue.
            var notExpirable = registration.KeyType == KeyType.SecureSite.GetName() &&
                               registration.ExpirationDate == DateTime.MinValue;

            if (registration.KeyType == KeyType.Evaluation.GetName() ||
                (registration.KeyType == KeyType.SecureSite.GetName() && !notExpirable))
            {
                return false;
            }
            return true;
        }
    }
}
