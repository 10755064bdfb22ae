/*
 * Response returning several direct rate tables as an array.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class DirectRateTablesResponse : BaseResponse
    {
        public DirectRateTableDTO[] DirectRateTables { get; set; }
    }
}
