/*
 * Declares the operations on security roles: copying a role under a new name and description,
 * creating one, renaming one, and deleting one role or a batch of them by id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services
{
	public interface ICopySecurityRoleService
	{
		Task<SecurityRole> CopyAsync(SecurityRole sourceRole, StandardName newName, StandardText newDescription);
	}

	public interface ICreateSecurityRoleService
	{
		Task<SecurityRole> CreateAsync(StandardName name, StandardText description);
	}

	public interface IDeleteBatchSecurityRoleService
	{
		Task<BatchDomainResult> DeleteAsync(EntityId[] proposals);
	}

	public interface IDeleteSecurityRoleService
	{
		/// <summary>
		/// The caller passes an Action&lt;SecurityRole&gt; callback along with the role, and this
		/// contract does not fix when that callback is invoked.
		/// </summary>
		Task DeleteAsync(SecurityRole role, Action<SecurityRole> onDelete);
	}

	public interface IRenameSecurityRoleService
	{
		Task RenameAsync(SecurityRole role, StandardName newName);
	}
}
