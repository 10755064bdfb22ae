/*
 * Builds a challenge key string from a registration key, an activation, a process type and an
 * activation flag.
 */
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services
{
    public interface ICreateChallengeKeyService
    {
        public string GetChallengeKey(string registrationKey, ActivationInfo activation, string processType, bool needsToActivate);
    }
}
