/*
 * Outcome of a login license check: whether login is allowed, whether to redirect, and an error
 * message when it is refused.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public class UserLicenseValidationResult
    {
        public bool CanLogin { get; set; }
        public bool Redirect { get; set; }
        public string ErrorMsg { get; set; }

        public UserLicenseValidationResult() { }
    }
}
