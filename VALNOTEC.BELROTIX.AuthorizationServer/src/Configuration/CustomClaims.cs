/*
 * Holds two custom claim-type names as string constants.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    public class CustomClaims
    {
        public const string EstimatorFlexAPI = "estimatorflexapi";

        public const string SessionId = "grantsession";
    }
}
