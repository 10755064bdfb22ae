/*
 * Response statuses whose numeric values match HTTP codes 200, 401, 400 and 500.
 */
namespace VALNOTEC.BELROTIX.RealTimeData.Outgoing.Dto
{
    public enum RealTimeDataResponseStatus
    {
        Success = 200,
        Unauthorize = 401,
        BadRequest = 400,
        Error = 500,
    }
}
