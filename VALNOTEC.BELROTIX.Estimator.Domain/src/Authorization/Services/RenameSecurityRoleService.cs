using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services
{
	public sealed class RenameSecurityRoleService : IRenameSecurityRoleService
	{
		private readonly IServiceProvider provider;

		public RenameSecurityRoleService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task RenameAsync(SecurityRole role, StandardName newName)
		{
			if (role == null) throw new ArgumentNullException(nameof(role));

			if (newName == null) throw new ArgumentNullException(nameof(newName));

			var repository = provider.GetService<ISecurityRoleRepository>();
			// The repository tells the role itself apart from another role with that name.
			if (!await repository.CanRenameAsync(role.Id, newName))
				throw new DuplicatedSecurityRoleException(newName);

			role.Rename(newName);
		}
	}
}
