/*
 * Three choices of signing certificate kind: Store, File or TempKey.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Configuration
{
    public enum SigninCertificateType
    {
        Store,
        File,
        TempKey
    }
}
