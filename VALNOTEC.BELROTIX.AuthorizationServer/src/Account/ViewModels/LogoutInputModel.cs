namespace VALNOTEC.BELROTIX.AuthorizationServer.Account.ViewModels
{
    public class LogoutInputModel
    {
        public string LogoutId { get; set; }
    }
}
