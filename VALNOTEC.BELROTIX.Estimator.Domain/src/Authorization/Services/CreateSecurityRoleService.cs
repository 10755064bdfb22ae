using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services
{
	/// <summary>
	/// Checks the name is free and builds a role with no permissions; the caller stores it.
	/// </summary>
	public sealed class CreateSecurityRoleService : ICreateSecurityRoleService
	{
		private readonly IServiceProvider provider;

		public CreateSecurityRoleService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<SecurityRole> CreateAsync(StandardName name, StandardText description)
		{
			var repository = provider.GetService<ISecurityRoleRepository>();
			if (await repository.ExistsAsync(name))
				throw new DuplicatedSecurityRoleException(name);

			return SecurityRole.Factory.Create(EntityId.NextId(), name, description, Enumerable.Empty<RolePermissionInfo>());
		}
	}
}
