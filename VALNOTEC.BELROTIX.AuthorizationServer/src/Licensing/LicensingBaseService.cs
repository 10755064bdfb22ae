/*
 * Converts licensing records in both directions between the server's Registration and Activation
 * model and the core RegistrationInfo and ActivationInfo types. Derived services use these methods
 * to hand stored records to core licensing services and to take results back. Each method copies
 * the fields one to one. The only change of type is the key status, which the model holds as a
 * byte and the core type holds as ProductKeyStatus.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    public abstract class LicensingBaseService
    {
        public Registration GetRegistration(RegistrationInfo registration)
        {
            // The status enum is cast to byte by its number, so a status with value 2 is stored as
            // 2, and GetRegistrationInfo casts it back.
            return Registration.Factory.Create(registration.Id,
                registration.Key,
                registration.UsedCount,
                registration.ExpirationDate,
                registration.CurrentDate,
                registration.Expired,
                registration.NeedsUpdate,
                registration.IsRegistered,
                registration.KeyType,
                (byte)registration.KeyStatus);

        }

        public Activation GetActivation(ActivationInfo activation)
        {
            return Activation.Factory.Create(activation.Id,
                activation.Content,
                activation.Algorithm);
        }

        /// <summary>
        /// Reverse of GetRegistration; DeactivateOnLineService uses it to build the core argument
        /// from the repository record.
        /// </summary>
        public RegistrationInfo GetRegistrationInfo(Registration registration)
        {
            return new RegistrationInfo(registration.Id,
                    registration.Key,
                    registration.UsedCount,
                    registration.ExpirationDate,
                    registration.CurrentDate,
                    registration.Expired,
                    registration.NeedsUpdate,
                    registration.IsRegistered,
                    registration.KeyType,
                    (ProductKeyStatus)registration.Status);
        }

        public ActivationInfo GetActivationInfo(Activation activation)
        {
            return new ActivationInfo(activation.Id, activation.Content, activation.Algorithm);
        }
    }
}
