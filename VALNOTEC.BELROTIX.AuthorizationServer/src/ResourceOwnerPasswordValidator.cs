/*
 * Checks a resource owner password request's user name and password with the user service. On
 * success it sets a result whose subject is the user's id, with "pwd" as the authentication
 * method, the current UTC time and the user's claims. When the credentials are invalid, this
 * method leaves the result unset.
 */
using IdentityServer4.Validation;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public sealed class ResourceOwnerPasswordValidator : IResourceOwnerPasswordValidator
    {
        private IUserService userService;
               
        public ResourceOwnerPasswordValidator(IUserService userService)
        {
            this.userService = userService;
        }

        public async Task ValidateAsync(ResourceOwnerPasswordValidationContext context)
        {
            var isValid = await userService.ValidateCredentials(context.UserName, context.Password);
            if (isValid)
            {
                // The request's UserName is looked up as the user's email address.
                var user = await userService.GetUserByEmail(context.UserName);
                context.Result = new IdentityServer4.Validation.GrantValidationResult(user.Id.ToString(), "pwd", DateTime.UtcNow, userService.GetUserClaims(user));
            }            
        }
    }
}
