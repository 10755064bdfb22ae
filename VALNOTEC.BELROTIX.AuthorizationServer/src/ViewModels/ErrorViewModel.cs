/*
 * Carries the optional IdentityServer error message to the Error view.
 */
using IdentityServer4.Models;

namespace VALNOTEC.BELROTIX.AuthorizationServer.ViewModels
{
    public class ErrorViewModel
    {
        public ErrorMessage Error { get; set; }
    }
}
