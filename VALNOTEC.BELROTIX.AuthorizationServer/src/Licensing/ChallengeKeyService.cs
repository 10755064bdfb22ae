/*
 * Produces a challenge key for a license key and process type. It is built from the stored
 * activation when one exists, otherwise from a newly built ActivationInfo. Both services are
 * resolved from the injected provider per call.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    public class ChallengeKeyService : LicensingBaseService, IChallengeKeyService
    {
        private readonly IServiceProvider provider;

        public ChallengeKeyService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<string> CreateAsync(string key, string processType, bool needsToActivate)
        {
            var licensingRepository = provider.GetService<ILicensingRepository>();
            var service = provider.GetService<ICreateChallengeKeyService>();
            var activation = await licensingRepository.GetActivationAsync();

            ActivationInfo info = null;
            if (activation != null)
            {
                info = GetActivationInfo(activation);
            }
            else
            {
                var dbInfo = licensingRepository.GetDBInfo();
                // Without a stored activation, a new ActivationInfo is built from a fresh
                // EntityId, null as its second argument, and the same server-and-database string
                // the activation services use, which ties the challenge to this database.
                info = new ActivationInfo(EntityId.NextId(), null, string.Format(
                    RegistrationStrings.AlgorithmFormat,
                    dbInfo.ServerName, dbInfo.DBName));
            }

            return service.GetChallengeKey(key, info, processType, needsToActivate);
        }
    }
}
