using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;


namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// User lookup and login support. Users can be found by id, email or external provider id.
    /// ValidateCredentials returns a bool only, so callers cannot tell which credential failed.
    /// UpdateLastLogin is keyed by user id.
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// Validates user credentials
        /// </summary>
        Task<bool> ValidateCredentials(string email, string password);

        /// <summary>
        /// Get user by Id
        /// </summary>
        Task<UserData> GetUser(Guid id);

        /// <summary>
        /// Get user claims
        /// </summary>
        List<Claim> GetUserClaims(UserData user);

        /// <summary>
        /// Get user by email
        /// </summary>
        Task<UserData> GetUserByEmail(string email);

        /// <summary>
        /// Get external user by provider
        /// </summary>
        Task<UserData> FindByExternalProvider(string externalId);

        /// <summary>
        /// Update user last login date
        /// </summary>
        Task UpdateLastLogin(Guid userId);
    }
}
