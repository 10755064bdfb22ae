using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services
{
	/// <summary>
	/// Refuses a role still assigned to a user; the onDelete callback is handed to the model's
	/// delete step.
	/// </summary>
	public sealed class DeleteSecurityRoleService : IDeleteSecurityRoleService
	{
		private readonly IServiceProvider provider;

		public DeleteSecurityRoleService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task DeleteAsync(SecurityRole role, Action<SecurityRole> onDelete)
		{
			if (role == null) throw new ArgumentNullException(nameof(role));

			var repository = provider.GetService<ISecurityRoleRepository>();
			if (!await repository.CanDeleteAsync(role))
				throw new UsedSecurityRoleCantBeDeletedException(role);

			SecurityRole.Delete(role, onDelete);
		}
	}
}
