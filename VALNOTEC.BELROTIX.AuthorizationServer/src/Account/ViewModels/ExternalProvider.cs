namespace VALNOTEC.BELROTIX.AuthorizationServer.Account.ViewModels
{
    public class ExternalProvider
    {
        public string DisplayName { get; set; }

        public string AuthenticationScheme { get; set; }
    }
}
