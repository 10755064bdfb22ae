/*
 * Returns travel records for one connection as a compressed byte array. The request string
 * resolves to connection info, a workspace opened from it backs a TravelService query, and the
 * results are copied into a response before compression.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Controllers
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Http;
    using Contracts;
    using DTOs;
    using Services;
    using ProPricer.Model;

    public class TravelController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync(string request)
        {
            var connInfo = await GetConnectionInfoAsync(request);

            return await CompressionService.CompressAsync(GetTravelResponse(connInfo));
        }

        private TravelResponse GetTravelResponse(ConnectionInfoDTO connInfo)
        {
            using (var workspace = OpenWorkspace(connInfo))
            {
                var service = new TravelService(workspace);

                // ToArray runs the query while the workspace is open; after disposal only the
                // array survives.
                return new TravelResponse
                {
                    Travels = service.GetTravels().ToArray()
                };
            }
        }
    }
}
