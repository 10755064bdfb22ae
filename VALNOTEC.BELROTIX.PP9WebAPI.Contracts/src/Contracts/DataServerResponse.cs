/*
 * Response listing data servers, each given by a name and a description.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class DataServerResponse : BaseResponse
    {
        public DataServerDTO[] DataServers { get; set; }
    }
}
