using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    /// <summary>
    /// Service that tells the user is authorized to do operations against the database
    /// </summary>
    public interface IUserAccessControlService
    {
        /// <summary>
        /// Each check returns true when the operation is allowed for the given context.
        /// GetUserByHandler maps a token handler to the id of its user.
        /// </summary>
        Task<bool> CanAccess(AccessControlContext context);

        Task<bool> CanAdd(AccessControlContext context);

        Task<bool> CanEdit(AccessControlContext context);

        Task<bool> CanDelete(AccessControlContext context);

        Task<Guid> GetUserByHandler(string tokenHandler);
    }
}
