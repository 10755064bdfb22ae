/*
 * Builds a licensing status report from the stored registration and activation records, the
 * database identity, an optional activation-code service and the count of active grants. The
 * product key is parsed, and an activation object is built only when parsed registration info and
 * activation content both exist. That object is bound to a string formatted from the server and
 * database names. Validity, seat counts, dates and allowed-action flags are then derived,
 * preferring activation values and falling back to key or registration values. Dates leave the
 * service presented in the America/Los_Angeles tzdb zone.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.Estimator.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.Extensions.DependencyInjection;
using NodaTime;
using System;
using System.Threading.Tasks;
namespace VALNOTEC.BELROTIX.AuthorizationServer.Licensing
{
    public sealed class LicensingService : LicensingBaseService, ILicensingService
    {
        private readonly IServiceProvider provider;
        private readonly ILicensingRepository licensingRepository;
        private readonly GrantsViewModelService grantsService;
        /// <summary>
        /// Tzdb zone identifier that GetDate applies to every date it returns.
        /// </summary>
        private const string SoloServerZodeId = "America/Los_Angeles";

        public LicensingService(IServiceProvider provider, ILicensingRepository licensingRepository, GrantsViewModelService grantsService)
        {
            this.provider = provider;
            this.licensingRepository = licensingRepository;
            this.grantsService = grantsService;
        }

        /// <summary>
        /// Reads the registration and activation records, derives the registration info and
        /// activation object when possible, and fills one LicensingDTO; each field falls back to
        /// null or 0 when the records behind it are absent.
        /// </summary>
        public async Task<LicensingDTO> GetAsync()
        {
            var registration = await licensingRepository.GetRegistrationAsync();
            var activation = await licensingRepository.GetActivationAsync();
            RegistrationInfo registrationInfo = null;
            ProPricerProductKey key = null;
            ProPricerActivation pActivation = null;
            
            // Database info is read unconditionally because it feeds the activation's algorithm
            // string; the database names are reported only when registration info or an activation
            // record exists.
            var dbInfo = licensingRepository.GetDBInfo();
            // GetService returns null when no ProPricerActivationCode is registered, which is why
            // challengeKey and processType below are read with null-conditional access.
            var activationCode = provider.GetService<ProPricerActivationCode>();
            var activeSessions = await grantsService.GetGrantsCount();
            if (registration != null)
            {
                registrationInfo = GetRegistrationInfo(registration);
                key = ProPricerProductKey.Factory.Create(registration.Key);
                // Without both parsed registration info and an activation record, pActivation
                // stays null and the fields below fall back to the key and the registration info.
                if (registrationInfo != null && activation != null)
                {
                    pActivation = new ProPricerActivation(
                        key, activation.Content,
                        registrationInfo,
                        string.Format(RegistrationStrings.AlgorithmFormat, dbInfo.ServerName, dbInfo.DBName));
                }
                
            }

            var dto = new LicensingDTO
            {
                licenseStatus = IsValid(registrationInfo, pActivation) ? RegistrationStrings.LicenseValid : RegistrationStrings.LicenseInvalid,
                registrationKey = key?.Key,
                type = pActivation?.GetLicenseType() ?? key?.Info.GetLicenseType(),
                dbServerName = (registrationInfo != null || activation != null) ? dbInfo.ServerName : null,
                dbName = (registrationInfo != null || activation != null) ? dbInfo.DBName : null,
                signatureDate = GetActivationDate(pActivation, true),
                totalSessions = (pActivation?.LicenseCount ?? registrationInfo?.UsedCount) ?? 0,
                licensingId = pActivation?.LicensingId.ToString() ?? key?.Info.LicenseId.ToString(),
                installationId = pActivation?.GetInstallationID(),
                licenseKeyType = registrationInfo?.KeyType,
                hasRegistrationData = registration != null,
                hasActivationData = activation != null,
                challengeKey = activationCode?.ChallengeKey,
                processType = activationCode?.ProcessType?.ToString(),
                activeSessions = activeSessions,
                expirationDate = GetActivationDate(pActivation, false) ?? GetRegistrationExpirationDate(registrationInfo)
            };


            // With a stored registration the existing-license flags are applied, passing whether
            // the activation was done by code; otherwise the new-license flags apply.
            if (registration != null)
            {
                SetExistingAllowedFlags(dto, registrationInfo, pActivation?.IsActivatedByCode);
            }
            else
            {
                SetNewAllowedFlags(dto, registrationInfo);
            }

            return dto;
        }

        /// <summary>
        /// Reports seats with the same precedence as GetAsync but without building the full DTO; no
        /// stored registration gives 0.
        /// </summary>
        public async Task<int> GetTotalSeatsAsync()
        {
            var registration = await licensingRepository.GetRegistrationAsync();
            var activation = await licensingRepository.GetActivationAsync();
            

            if (registration != null)
            {
                ProPricerProductKey key = null;
                ProPricerActivation pActivation = null;
                RegistrationInfo registrationInfo = null;

                registrationInfo = GetRegistrationInfo(registration);
                key = ProPricerProductKey.Factory.Create(registration.Key);
                if (activation != null)
                {
                    // Database info is read only here, because the activation string is the only
                    // consumer in this method.
                    var dbInfo = licensingRepository.GetDBInfo();                    
                    pActivation = new ProPricerActivation(
                        key, activation.Content,
                        registrationInfo,
                        string.Format(RegistrationStrings.AlgorithmFormat, dbInfo.ServerName, dbInfo.DBName));
                }

                // Example: an activation with LicenseCount 10 gives 10 regardless of UsedCount; no
                // activation record falls back to UsedCount, then 0.
                return pActivation?.LicenseCount ?? registrationInfo?.UsedCount ?? 0;
            }

            return 0;
        }

        /// <summary>
        /// Parses the submitted key and derives the registration it would produce via
        /// ChangeBelroTixKey, then compares it to the stored key to decide between a
        /// pending-activation report and a full report.
        /// </summary>
        public async Task<LicensingDTO> ValidateProductKey(string key)
        {
            var repository = provider.GetService<ILicensingRepository>();
            var licensingProdouKey = ProPricerProductKey.Factory.Create(key);
            var nextRegistration = BelroTixRegistration.ChangeBelroTixKey(licensingProdouKey);
            var dto = new LicensingDTO();

            var registration = await repository.GetRegistrationAsync();
            var activation = await repository.GetActivationAsync();


            // Ordinal string comparison; with no stored registration any non-null key counts as
            // different.
            if (key != registration?.Key)
            {                
                // A key that differs from the stored one is reported as needing activation, built
                // only from the parsed key and the derived registration, with no activation data.
                dto.licenseStatus = RegistrationStrings.LicenseNeedsActivation;
                dto.registrationKey = licensingProdouKey?.Key;
                dto.totalSessions = nextRegistration.UsedCount;
                dto.licenseKeyType = nextRegistration.KeyType;
                dto.hasRegistrationData = nextRegistration != null;
                dto.expirationDate = GetRegistrationExpirationDate(nextRegistration);

                dto.licensingId = licensingProdouKey?.Info.LicenseId.ToString();
                dto.type = licensingProdouKey?.Info.GetLicenseType();

                SetNewAllowedFlags(dto, nextRegistration);
            } else
            {
                // The key matches the stored one, so the stored activation is paired with the
                // freshly derived registration for a full report.
                await SetLicensingDTO(dto, nextRegistration, activation, licensingProdouKey);
            }

            return dto;
        }

        /// <summary>
        /// Fills an existing DTO the same way as GetAsync, except that the database names are
        /// always reported. The activation-code service is read without null checks, so it is
        /// expected to be registered.
        /// </summary>
        private async Task SetLicensingDTO(LicensingDTO dto, RegistrationInfo registration, Activation activation, ProPricerProductKey pkey)
        {
            ProPricerActivation pActivation = null;
            var dbInfo = licensingRepository.GetDBInfo();
            if (registration != null && activation != null)
            {
                pActivation = new ProPricerActivation(
                    pkey, activation.Content,
                    registration,
                    string.Format(RegistrationStrings.AlgorithmFormat, dbInfo.ServerName, dbInfo.DBName));
            }

            var activationCode = provider.GetService<ProPricerActivationCode>();
            var activeSessions = await grantsService.GetGrantsCount();



            dto.licenseStatus = IsValid(registration, pActivation) ? RegistrationStrings.LicenseValid : RegistrationStrings.LicenseInvalid;
            dto.registrationKey = pkey?.Key;
            dto.type = pActivation?.GetLicenseType() ?? pkey?.Info.GetLicenseType();
            dto.dbServerName = dbInfo.ServerName;
            dto.dbName = dbInfo.DBName;
            dto.signatureDate = GetActivationDate(pActivation, true);
            dto.totalSessions = pActivation?.LicenseCount ?? registration?.UsedCount ?? 0;
            dto.licensingId = pActivation?.LicensingId.ToString() ?? pkey?.Info.LicenseId.ToString();
            dto.installationId = pActivation?.GetInstallationID();
            dto.licenseKeyType = registration?.KeyType;
            dto.hasRegistrationData = registration != null;
            dto.hasActivationData = activation != null;
            dto.challengeKey = activationCode.ChallengeKey;
            dto.processType = activationCode.ProcessType.ToString();
            dto.activeSessions = activeSessions;
            dto.expirationDate = GetActivationDate(pActivation, false) ?? GetRegistrationExpirationDate(registration);

            SetExistingAllowedFlags(dto, registration, pActivation?.IsActivatedByCode);
        }


        /// <summary>
        /// A trial is a trial-type key with no expiration date (MinValue). Workstation,
        /// additional-workstation and such trial keys are valid only with an activation that is
        /// activated and does not need an update; every other key type is valid when its KeyStatus
        /// is OK, whatever the activation.
        /// </summary>
        private bool IsValid(RegistrationInfo registration, ProPricerActivation activation)
        {
            if (registration == null)
            {
                return false;
            }

            var isTrial =
                registration.KeyType == EnumUtils.GetName(KeyType.trial) &&
                registration.ExpirationDate == DateTime.MinValue;


            if (registration.KeyType == EnumUtils.GetName(KeyType.workstation) ||
                registration.KeyType == EnumUtils.GetName(KeyType.additional_workstation) ||
                isTrial)
            {
                return
                    activation != null &&
                    activation.IsActivated &&
                    !activation.NeedsActivationUpdate;
            }

            return
                registration.KeyStatus == ProductKeyStatus.OK;
        }

        /// <summary>
        /// Flags are only ever set to true, never cleared. Workstation-style and no-expiry trial
        /// keys get sync, deactivate and by-code permissions.
        /// </summary>
        private void SetExistingAllowedFlags(LicensingDTO dto, RegistrationInfo registration, bool? forceByCode)
        {
            var isTrial =
                registration.KeyType == EnumUtils.GetName(KeyType.trial) &&
                registration.ExpirationDate == DateTime.MinValue;
            if (registration.KeyType == EnumUtils.GetName(KeyType.workstation) ||
                registration.KeyType == EnumUtils.GetName(KeyType.additional_workstation) ||
                isTrial)
            {
                dto.allowSync = true;
                dto.allowDeactivate = true;
                dto.allowByCodes = true;
            }

            // A null forceByCode counts as false; codes are forced for no-expiry trials or when
            // the activation was done by code.
            if (isTrial || (forceByCode.HasValue && forceByCode.Value))
            {
                dto.forceByCodes = true;
            }
        }

        /// <summary>
        /// A null registration leaves every flag unchanged.
        /// </summary>
        private void SetNewAllowedFlags(LicensingDTO dto, RegistrationInfo registration)
        {
            if (registration != null)
            {
                var isTrial =
                registration.KeyType == EnumUtils.GetName(KeyType.trial) &&
                registration.ExpirationDate == DateTime.MinValue;

                if (registration.KeyType == EnumUtils.GetName(KeyType.workstation) ||
                registration.KeyType == EnumUtils.GetName(KeyType.additional_workstation) ||
                isTrial)
                {
                    dto.allowActivate = true;
                    dto.allowByCodes = true;
                } else if(!isTrial || registration.KeyType == EnumUtils.GetName(KeyType.standard))
                {
                    dto.allowActivate = true;
                }

                if (isTrial)
                {
                    dto.forceByCodes = true;
                }
            }     

        }

        /// <summary>
        /// Selects the signature date when isActivation is true, otherwise the expiration date; a
        /// null activation yields null.
        /// </summary>
        private DateTimeOffset? GetActivationDate(ProPricerActivation activation, bool isActivation)
        {
            if (activation == null)
            {
                return null;
            }            
            return isActivation
                ? GetDate(activation.SignatureDate)
                : GetDate(activation.ExpirationDate);
        }

        private DateTimeOffset? GetRegistrationExpirationDate(RegistrationInfo registration)
        {
            if (registration == null)
            {
                return null;
            }
            // Registration dates are passed with isFromActivation false, so they go through
            // ToUniversalTime instead of being relabelled as UTC.
            return GetDate(registration.ExpirationDate, false);
        }

        /// <summary>
        /// DateTime.MinValue means no date and yields null. Activation dates keep their ticks and
        /// are only marked as UTC. Registration dates are converted by ToUniversalTime, which
        /// treats an Unspecified kind as local time. The UTC instant is then paired with the zone
        /// and converted by ZoneTimestamp.
        /// </summary>
        private DateTimeOffset? GetDate(DateTime date, bool isFromActivation = true)
        {
            if (date == DateTime.MinValue)
            {
                return null;
            }

            var d = isFromActivation
                ? new DateTime(date.Ticks, DateTimeKind.Utc)
                : date.ToUniversalTime();
            // GetZoneOrNull returns null instead of throwing when the identifier is missing from
            // the tzdb source.
            var zodeInfo = new ZoneInfo(DateTimeZoneProviders.Tzdb.GetZoneOrNull(SoloServerZodeId));
            var zoneTimestamp = new ZoneTimestamp(Timestamp.LoadFromUtc(d), zodeInfo);
            return zoneTimestamp.ToDateTimeOffset();
        }
    }
}
