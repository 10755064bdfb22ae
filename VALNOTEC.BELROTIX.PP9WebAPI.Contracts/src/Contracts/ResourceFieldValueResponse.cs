/*
 * Response returning the value list of a resource field.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class ResourceFieldValueResponse : BaseResponse
    {
        public ResourceFieldValueDTO[] ValueList { get; set; }
    }
}
