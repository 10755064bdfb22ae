/*
 * Checks a token asynchronously and resolves to true when it is accepted.
 */
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming.Services
{
    public interface ITokenValidationService
    {
        Task<bool> Validate(string token);
    }
}
