/*
 * Contract for authorizing an HTTP request; with no result value, the implementation shown rejects
 * by throwing.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Authorization
{
    public interface IRequestAuthorizationService
    {
        Task Authorize(HttpRequest request);
    }
}
