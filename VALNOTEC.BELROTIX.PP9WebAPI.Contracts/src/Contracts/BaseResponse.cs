/*
 * Empty abstract base from which the response contracts here derive; it adds no members.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Contracts
{
    public abstract class BaseResponse
    {
    }
}
