/*
 * Bound from configuration by AddWebAPIData; WebApiClient needs WebApiUrl to be an absolute URL.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi
{
    public class WebApiOptions
    {
        public string WebApiUrl { get; set; }
    }
}
