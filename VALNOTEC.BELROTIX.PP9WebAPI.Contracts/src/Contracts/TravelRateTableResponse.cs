/*
 * Response returning several travel rate table headers as an array.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TravelRateTableResponse : BaseResponse
    {
        public TravelRateTableDTO[] TravelRateTables { get; set; }
    }
}
