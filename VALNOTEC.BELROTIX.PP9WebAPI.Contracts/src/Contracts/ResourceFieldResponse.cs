/*
 * Response returning resource field descriptions with their type, decimals, position and list
 * flags.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class ResourceFieldResponse : BaseResponse
    {
        public ResourceFieldDTO[] ResourceFields { get; set; }
    }
}
