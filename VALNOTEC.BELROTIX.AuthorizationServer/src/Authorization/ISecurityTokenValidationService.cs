/*
 * Contract to recognise a string as a security token and validate it.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public interface ISecurityTokenValidationService
    {
        bool IsSecurityToken(string token);

        bool ValidateToken(string token);
    }
}
