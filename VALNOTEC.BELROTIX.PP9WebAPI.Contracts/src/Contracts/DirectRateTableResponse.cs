/*
 * Response returning a single direct rate table, unlike the array in DirectRateTablesResponse.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class DirectRateTableResponse : BaseResponse
    {
        public DirectRateTableDTO DirectRateTable { get; set; }
    }
}
