/*
 * Supplies the bearer token that WebApiClient attaches before each GET.
 */
using System.Net.Http.Headers;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi
{
    public interface IAccessTokenProvider
    {
        string GetToken();
    }
}
