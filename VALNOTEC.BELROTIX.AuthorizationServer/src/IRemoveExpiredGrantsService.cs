using System.Threading.Tasks;


namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    /// <summary>
    /// Service to manage remove expired grants
    /// </summary>
    public interface IRemoveExpiredGrantsService
    {
        /// <summary>
        /// Remove expired grants
        /// </summary>
        Task<int> RemoveExpiredGrants();
    }
}
