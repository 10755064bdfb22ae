namespace VALNOTEC.BELROTIX.AuthorizationServer.Account.ViewModels
{
    /// <summary>
    /// The registration-key page: the user id travels encrypted, the key is the 32-character
    /// product key, and the challenge and response codes serve the activation by code.
    /// </summary>
    public class RegistrationKeyModel
    {
        public string UserId { get; set; }

        public string RegistrationKey { get; set; }

        public string ResponseCode { get; set; }

        public string ChallengeKey { get; set; }

        public bool ByCode { get; set; }

        public string MessageError { get; set; }

        public bool IsExternalLogin { get; set; }

        public string ReturnUrl { get; set; }
    }
}
