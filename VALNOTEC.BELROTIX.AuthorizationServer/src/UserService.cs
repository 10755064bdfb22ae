using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using IdentityModel;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Cryptography;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// Users of the Estimator database, signed in by email and password or by their external id.
    /// </summary>
    public class UserService : IUserService
    {
        private readonly EstimatorDatabaseContext context;

        public UserService(EstimatorDatabaseContext context)
        {
            this.context = context;
        }

        public async Task<bool> ValidateCredentials(string email, string password)
        {
            var user = await GetUserByEmail(email);
            if (user == null || user.Password == null || user.Salt == null || password == null)
            {
                return false;
            }

            return new PasswordValidator().IsPasswordValid(password, user.Salt, user.Password);
        }

        public Task<UserData> GetUser(Guid id)
        {
            return context.UserSet.SingleOrDefaultAsync(u => u.Id == id);
        }

        public List<Claim> GetUserClaims(UserData user)
        {
            var claims = new List<Claim>();
            if (user == null)
            {
                return claims;
            }

            claims.Add(new Claim(JwtClaimTypes.Name, user.Name ?? user.Email));
            claims.Add(new Claim(JwtClaimTypes.Email, user.Email));
            claims.Add(new Claim(JwtClaimTypes.Role, user.SecurityRoleId.ToString()));

            return claims;
        }

        public Task<UserData> GetUserByEmail(string email)
        {
            return context.UserSet.SingleOrDefaultAsync(u => u.Email == email);
        }

        public Task<UserData> FindByExternalProvider(string externalId)
        {
            return context.UserSet.SingleOrDefaultAsync(u => u.ExternalId == externalId);
        }

        public async Task UpdateLastLogin(Guid userId)
        {
            var user = await GetUser(userId);
            if (user == null)
            {
                return;
            }

            user.LastLogin = DateTime.UtcNow;
            user.LoginCount++;
            await context.SaveChangesAsync();
        }
    }
}
