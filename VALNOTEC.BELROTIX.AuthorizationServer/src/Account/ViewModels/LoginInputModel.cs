using System.ComponentModel.DataAnnotations;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Account.ViewModels
{
    public class LoginInputModel
    {
        [Required]
        public string Email { get; set; }

        [Required]
        public string Password { get; set; }

        public bool RememberLogin { get; set; }

        public string ReturnUrl { get; set; }
    }
}
