/*
 * Builds active-session records by joining each stored grant with its user, its client and a
 * parsed user agent. BuildGrantsActiveSessionDTO maps every grant row,
 * BuildGrantActiveSessionDTOFrom maps one PersistedGrant from an event, and BuildGrantsViewModel
 * wraps the full list with the current session id and a new token. Times come from the serialized
 * token, placed in the default zone. GetGrantsCount counts only grants whose token has not yet
 * expired.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Authorization;
using VALNOTEC.BELROTIX.AuthorizationServer.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using IdentityServer4.Models;
using IdentityServer4.Stores;
using IdentityServer4.Stores.Serialization;
using Microsoft.EntityFrameworkCore;
using NodaTime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UAParser;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services
{

    public sealed class GrantsViewModelService
    {
        private readonly IUserService userService;
        private readonly IClientStore clientStore;
        private readonly IPersistentGrantSerializer serializer;
        private readonly ISecurityTokenCreationService tokenCreator;
        private readonly ISessionService sessionService;
        private readonly EstimatorDatabaseContext dbContext;
        /// <summary>
        /// Built once per service instance and reused for each grant this instance maps.
        /// </summary>
        private readonly Parser userAgentParser = Parser.GetDefault();

        public GrantsViewModelService(IUserService userService,
          IClientStore clientStore,
          IPersistentGrantSerializer serializer,
          ISecurityTokenCreationService tokenCreator,
          ISessionService sessionService,
          EstimatorDatabaseContext dbContext)
        {
            this.userService = userService;
            this.clientStore = clientStore;
            this.serializer = serializer;
            this.tokenCreator = tokenCreator;
            this.sessionService = sessionService;
            this.dbContext = dbContext;
        }

        /// <summary>
        /// The session lookup and token creation run only after all grants have been mapped.
        /// </summary>
        public async Task<ActiveSessionsDTO> BuildGrantsViewModel()
        {
            var grantsViewModels = await this.BuildGrantsActiveSessionDTO();

            var grantsViewModel = new ActiveSessionsDTO
            {
                SessionId = await this.sessionService.GetCurrentSession(),
                Token = this.tokenCreator.CreateToken(),
                Grants = grantsViewModels
            };

            return grantsViewModel;
        }

        public async Task<IEnumerable<ActiveSessionDTO>> BuildGrantsActiveSessionDTO()
        {
            // Loads the whole grant table untracked; all mapping happens in memory, so the cost
            // grows with every stored grant, expired ones included.
            var grants = await this.dbContext.GrantSet
            .AsNoTracking()
            .ToListAsync();

            // Deferred projection over the in-memory list, enumerated once by the loop below.
            var grantsViewModels = from data in grants
                                   select new
                                   {
                                       data.Key,
                                       data.Data,
                                       data.Type,
                                       data.UserId
                                   };

            var response = new List<ActiveSessionDTO>();

            // Resolved once and shared by all grants in this call.
            var defaultZone = ZoneInfo.GetDefaultZone();

            // Read once, so every record is compared against the same session id.
            var currentSessionId = await this.sessionService.GetCurrentSession();

            foreach (var data in grantsViewModels)
            {
                // .Result blocks until the lookup completes; a missing user leaves user null, and
                // the fields below fall back to "(User Deleted)".
                var user = this.userService.GetUser(data.UserId).Result;

                // Data holds the serialized token, which supplies the client id, user agent,
                // address, session and times used below.
                var token = this.serializer.Deserialize<ExtendedToken>(data.Data);
                // A grant whose client id is no longer in the store yields a null client and a
                // null ClientName.
                var client = this.clientStore.FindClientByIdAsync(token.ClientId).Result;

                // Without a stored user agent, Browser, OS and both version fields stay null.
                var ua = token.UserAgent != null ? this.userAgentParser.Parse(token.UserAgent) : null;

                // CreationTime's ticks are reread as UTC, whatever Kind they had; expiry adds
                // Lifetime seconds, so a token created at 10:00:00 with Lifetime 3600 expires at
                // 11:00:00.
                var grantedOn = new ZoneTimestamp(Timestamp.LoadFromUtc(new DateTime(token.CreationTime.Ticks, DateTimeKind.Utc)), defaultZone);
                var expiresOn = grantedOn.Value.PlusSeconds(token.Lifetime);

                response.Add(new ActiveSessionDTO
                {
                    Key = data.Key,
                    UserId = data.UserId.ToString(),
                    UserEmail = user?.Email ?? "(User Deleted)",
                    UserName = user?.Name ?? "(User Deleted)",
                    ExpiresOn = expiresOn.ToDateTimeOffset(),
                    GrantedOn = grantedOn.ToDateTimeOffset(),
                    ClientName = client?.ClientName,
                    GrantType = data.Type,
                    UserAgent = token.UserAgent,
                    Browser = ua?.UA.Family,
                    BrowserVersion = ua == null ? null : StringUtils.AddIfIsPresent(ua.UA.Major, ua?.UA.Minor, "."),
                    OS = ua?.OS.Family,
                    OSVersion = ua == null ? null : StringUtils.AddIfIsPresent(ua.OS.Major, ua?.OS.Minor, "."),
                    RemoteIPAddress = token.RemoteIPAddress,
                    SessionId = token.SessionId,
                    IsCurrentSession = currentSessionId == token.SessionId
                });
            }

            return response;
        }

        /// <summary>
        /// Same mapping as the list method, but each lookup is awaited, and the user id comes from
        /// SubjectId through ToGuid, not from a UserId column.
        /// </summary>
        public async Task<ActiveSessionDTO> BuildGrantActiveSessionDTOFrom(PersistedGrant grant)
        {
            var currentSessionId = await this.sessionService.GetCurrentSession();

            var user = await this.userService.GetUser(grant.SubjectId.ToGuid());
            var token = this.serializer.Deserialize<ExtendedToken>(grant.Data);
            var client = await this.clientStore.FindClientByIdAsync(token.ClientId);

            var defaultZone = ZoneInfo.GetDefaultZone();
            var grantedOn = new ZoneTimestamp(Timestamp.LoadFromUtc(new DateTime(token.CreationTime.Ticks, DateTimeKind.Utc)), defaultZone);
            var expiresOn = grantedOn.Value.PlusSeconds(token.Lifetime);

            var ua = token.UserAgent != null ? this.userAgentParser.Parse(token.UserAgent) : null;

            return new ActiveSessionDTO
            {
                Key = grant.Key,
                GrantedOn = grantedOn.ToDateTimeOffset(),
                ExpiresOn = expiresOn.ToDateTimeOffset(),
                GrantType = grant.Type,
                ClientName = client?.ClientName,
                UserId = grant.SubjectId.ToGuid().ToString(),
                UserName = user?.Name ?? "(User Deleted)",
                UserEmail = user?.Email ?? "(User Deleted)",
                UserAgent = token.UserAgent,
                Browser = ua?.UA.Family,
                BrowserVersion = ua == null ? null : StringUtils.AddIfIsPresent(ua.UA.Major, ua?.UA.Minor, "."),
                OS = ua?.OS.Family,
                OSVersion = ua == null ? null : StringUtils.AddIfIsPresent(ua.OS.Major, ua?.OS.Minor, "."),
                RemoteIPAddress = token.RemoteIPAddress,
                SessionId = token.SessionId,
                IsCurrentSession = currentSessionId == token.SessionId
            };
        }

        /// <summary>
        /// Loads and deserializes every grant row to decide. A token created 30 minutes ago with
        /// Lifetime 3600 counts; one created two hours ago does not.
        /// </summary>
        public async Task<int> GetGrantsCount()
        {
            var grants = await this.dbContext.GrantSet
                .AsNoTracking()
                .Select(l => l.Data)
                .ToListAsync();

            var activeGrantsCount = grants
                .Where(l =>
                {
                    var token = this.serializer.Deserialize<ExtendedToken>(l);
                    // Now is read per grant, so grants at the boundary can be judged against
                    // slightly different instants.
                    var currentTime = DateTime.UtcNow;
                    // CreationTime is compared with UtcNow without conversion, and DateTime
                    // comparison ignores Kind, so it must already hold UTC.
                    var tokenExpirationTime = token.CreationTime.AddSeconds(token.Lifetime);

                    // A token expiring exactly at the current instant still counts as active.
                    return tokenExpirationTime >= currentTime;
                })
                .Count();

            return activeGrantsCount;
        }
    }

}
