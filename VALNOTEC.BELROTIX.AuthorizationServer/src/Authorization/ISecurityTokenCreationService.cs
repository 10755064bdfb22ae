namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    /// <summary>
    /// Service to manage security token creation
    /// </summary>
    public interface ISecurityTokenCreationService
    {
        /// <summary>
        /// Create token
        /// </summary>
        string CreateToken();
    }
}
