namespace VALNOTEC.BELROTIX.AuthorizationServer.Account.ViewModels
{
    public class LogoutViewModel : LogoutInputModel
    {
        public bool ShowLogoutPrompt { get; set; } = true;
    }
}
