/*
 * Response returning proposal list entries, each with its id, version and lock state.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class ProposalListResponse : BaseResponse
    {
        public ProposalListDTO[] Proposals { get; set; }
    }
}
