/*
 * Response pairing a travel rate table header with its element rows, so both come back in one
 * reply.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TravelRateTableElementResponse : BaseResponse
    {
        public TravelRateTableDTO TravelRateTable { get; set; }
        public TravelRateTableElementDTO[] Elements { get; set; }
    }
}
