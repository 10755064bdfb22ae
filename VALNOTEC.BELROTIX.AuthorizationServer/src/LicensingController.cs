/*
 * Exposes licensing operations as API actions that authenticate by bearer token rather than by
 * cookie. Each action first calls Authorize and throws EstimatorUnauthorizeException on failure.
 * Then, except in GetTotalSeats, it checks a permission for the Licensing feature and throws
 * NotEnoughRightsException when that is missing. Only after both checks does it resolve its
 * service from the provider and delegate to it. The permission matches the operation: reading,
 * challenge keys and key validation need access, activation needs add, synchronization needs edit
 * and deactivation needs delete.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Authorization;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Infrastructure;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using VALNOTEC.BELROTIX.AuthorizationServer.Model.Commands;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public sealed class LicensingController : FeatureController
    {
        /// <summary>
        /// Services are resolved from here per action rather than injected, so each action resolves
        /// only the licensing service it uses.
        /// </summary>
        private readonly IServiceProvider provider;

        public LicensingController(
            IUserAccessControlService accessControl,
            AuthorizationServerOptions options,
            HostingInfoService hostingInfo,
            IAntiforgery antiforgery,
            IAuthenticationService authenticationService,
            ILogger<LicensingController> logger,
            ITokenValidationService tokenValidationService,
            IServiceProvider provider)
            : base(accessControl,
                  options,
                  hostingInfo,
                  antiforgery,
                  authenticationService,
                  logger,
                  tokenValidationService)
        {
            this.provider = provider;
        }

        [HttpGet]
        public async Task<LicensingDTO> GetLicensingData()
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanAccess();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<ILicensingService>();
            var licensing = await service.GetAsync();
            return licensing;
        }

        /// <summary>
        /// Requires a valid token but, unlike the other actions, no feature permission.
        /// </summary>
        [HttpGet]
        public async Task<int> GetTotalSeats()
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            var service = provider.GetService<ILicensingService>();
            return await service.GetTotalSeatsAsync();
        }

        /// <summary>
        /// Activation counts as adding, so CanAdd is required; only command.Key is passed to the
        /// service.
        /// </summary>
        [HttpPost]
        public async Task ActivateOnLine([FromBody]ActivateOnLine command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanAdd();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<IActivateOnLineService>();
            await service.ActivateOnLineAsync(command.Key);
        }

        /// <summary>
        /// Code-based activation: both command.Key and command.Response go to the service, under
        /// the same CanAdd rule as ActivateOnLine.
        /// </summary>
        [HttpPost]
        public async Task ActivateByCode([FromBody]ActivateByCode command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanAdd();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<IActivateByCodeService>();
            await service.ActivateByCodeAsync(command.Key, command.Response);
        }

        /// <summary>
        /// Synchronizing counts as editing, so CanEdit is required before the sync service runs.
        /// </summary>
        [HttpPost]
        public async Task SyncronizeOnLine([FromBody]ValidateOnLine command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanEdit();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<ISyncOnLineService>();
            await service.SyncAsync();
        }

        /// <summary>
        /// Code-based counterpart of SyncronizeOnLine, passing command.Response to the sync
        /// service.
        /// </summary>
        [HttpPost]
        public async Task SyncronizeByCode([FromBody]ValidateByCode command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanEdit();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<ISyncByCodeService>();
            await service.SyncAsync(command.Response);
        }

        /// <summary>
        /// Deactivation counts as deleting, so CanDelete is required.
        /// </summary>
        [HttpPost]
        public async Task DeactivateOnLine([FromBody]DeactivateOnLine command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanDelete();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<IDeactivateOnLineService>();
            await service.DeactivateAsync();
        }

        /// <summary>
        /// Returns the string produced by the deactivation service to the caller, under the same
        /// CanDelete rule as DeactivateOnLine.
        /// </summary>
        [HttpPost]
        public async Task<string> DeactivateByCode([FromBody]DeactivateByCode command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanDelete();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<IDeactivateByCodeService>();
            var response = await service.DeactivateAsync();
            return response;
        }

        /// <summary>
        /// Needs only view access; the key, process type and activation flag from the command go to
        /// the challenge-key service, and its string result is returned.
        /// </summary>
        [HttpPost]
        public async Task<string> CreateChallengeKey([FromBody]CreateChallengeKey command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanAccess();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<IChallengeKeyService>();
            var key = await service.CreateAsync(command.Key, command.ProcessType, command.NeedsToActivate);
            return key;
        }

        /// <summary>
        /// Needs only view access, and returns the licensing data that the licensing service builds
        /// from the supplied key.
        /// </summary>
        [HttpPost]
        public async Task<LicensingDTO> ValidateProductKey([FromBody]ValidateKey command)
        {
            bool result = await Authorize();
            if (!result)
                throw new EstimatorUnauthorizeException();

            result = await CanAccess();
            if (!result)
                throw new NotEnoughRightsException();

            var service = provider.GetService<ILicensingService>();
            var licensing = await service.ValidateProductKey(command.Key);
            return licensing;
        }

        /// <summary>
        /// Supplies the Licensing feature's name to every permission check in this controller,
        /// since CanAccess, CanAdd, CanEdit and CanDelete all read FeatureName.
        /// </summary>
        protected override string FeatureName => FeatureId.Licensing.ToString();
    }
}
