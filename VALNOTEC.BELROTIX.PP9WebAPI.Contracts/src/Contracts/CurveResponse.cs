/*
 * Response that returns the requested curves as an array of curve DTOs.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public sealed class CurveResponse : BaseResponse
    {
        public CurveDTO[] Curves { get; set; }
    }
}
