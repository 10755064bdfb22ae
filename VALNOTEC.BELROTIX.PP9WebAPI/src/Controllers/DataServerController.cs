/*
 * Returns the list of data servers as a compressed byte array. It takes no request and opens no
 * workspace. Instead it uses a service from CreateDataServerService and copies its results into an
 * array before compression.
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

    public class DataServerController : BaseController
    {
        [PP9ExceptionFilter]
        public async Task<byte[]> GetAsync()
        {
            return await CompressionService.CompressAsync(GetDataServerResponse());
        }

        private DataServerResponse GetDataServerResponse()
        {
            // The service is not wrapped in a using block here.
            var service = CreateDataServerService();

            return new DataServerResponse
            {
                DataServers = service.GetDataServers().ToArray()
            };
        }
    }
}
