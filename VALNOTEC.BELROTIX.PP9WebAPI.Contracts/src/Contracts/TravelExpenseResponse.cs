/*
 * Response returning travel expense definitions with their position, type and default quantity
 * formula.
 */
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public class TravelExpenseResponse : BaseResponse
    {
        public TravelExpenseDTO[] TravelExpenses { get; set; }
    }
}
