/*
 * Answers whether a user may access, add, delete or edit a feature, and maps a reference token
 * handle to its subject user id. The four public checks all go through UserHasPermission, each
 * with its own PermissionSet. UserHasPermission validates the context, parses the feature name and
 * loads the user. It then loads the user's security role and looks up that role's entry for the
 * feature. A disabled or missing user, or a role that cannot be found, gives false.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using IdentityModel;
using IdentityServer4.Services;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public class UserAccessControlService : IUserAccessControlService
    {
        private readonly IUserRepository userRepository;
        private readonly ISecurityRoleRepository roleRepository;
        private readonly IGrantRepository grantRepository;

        public UserAccessControlService(IUserRepository userRepository, ISecurityRoleRepository roleRepository, IGrantRepository grantRepository)
        {
            this.userRepository = userRepository;
            this.roleRepository = roleRepository;
            this.grantRepository = grantRepository;
        }

        public async Task<bool> CanAccess(AccessControlContext context)
        {
            return await this.UserHasPermission(context, PermissionSet.Access);
        }

        public async Task<bool> CanAdd(AccessControlContext context)
        {
            return await this.UserHasPermission(context, PermissionSet.Add);
        }

        public async Task<bool> CanDelete(AccessControlContext context)
        {
            return await this.UserHasPermission(context, PermissionSet.Delete);
        }

        public async Task<bool> CanEdit(AccessControlContext context)
        {
            return await this.UserHasPermission(context, PermissionSet.Edit);
        }

        public async Task<Guid> GetUserByHandler(string tokenHandler)
        {
            // The raw handle is hashed together with the reference_token grant type, so the lookup
            // uses the same hashed form as the stored grant key.
            string ReferenceTokenHashed = ReferenceTokenHashGenerator.GetHashedKey(tokenHandler, "reference_token");
            var reference = await grantRepository.FindByKey(ReferenceTokenHashed);
            // Returns an empty id if no grant matches the handle.
            if (reference == null)
            {
                return Guid.Empty;
            }
            // SubjectId must hold Guid text; any other text makes the Guid constructor throw a
            // FormatException.
            return new Guid(reference.SubjectId);
        }

        private async Task<bool> UserHasPermission(AccessControlContext context, PermissionSet permissionSet)
        {
            context.Validate();

            // A name that matches no FeatureId member makes Enum.Parse throw instead of returning
            // false.
            var feature = Enum.Parse<FeatureId>(context.FeatureName);

            var user = await this.userRepository.FindByIdAsync(context.UserId, null);

            //Verifica se o usuário existe e se está ativo.
            if (!UserUtils.IsEnabled(user))
            {
                return false;
            }

            var role = await roleRepository.FindByAsync(user.SecurityRoleId);
            if (role == null)
            {
                return false;
            }

            // FirstOrDefault leaves permission null when the role has no entry for this feature.
            // If there are duplicates, only the first entry counts. Either way, the value goes on
            // to HasPermission as it is.
            var permission = role.PermissionsInfo.FirstOrDefault(p => p.Feature == feature);

            // Validar se todas as permissões necessárias estão marcadas.
            return SecurityRoleUtils.HasPermission(permission, permissionSet);
        }
    }
}
