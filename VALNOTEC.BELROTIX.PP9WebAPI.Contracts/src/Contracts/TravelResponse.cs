/*
 * Response returning travels, each holding only a name and a description.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TravelResponse : BaseResponse
    {
        public TravelDTO[] Travels { get; set; }
    }
}
