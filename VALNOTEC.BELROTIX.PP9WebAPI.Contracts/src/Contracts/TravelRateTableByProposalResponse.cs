/*
 * Response returning one travel rate table header without elements, unlike
 * TravelRateTableElementResponse.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TravelRateTableByProposalResponse : BaseResponse
    {
        public TravelRateTableDTO TravelRateTable { get; set; }
    }
}
