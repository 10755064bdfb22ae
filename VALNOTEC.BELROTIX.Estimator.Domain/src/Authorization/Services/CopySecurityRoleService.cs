using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services
{
	/// <summary>
	/// Checks the new name is free and builds the copy with the source's permissions; the caller
	/// stores it.
	/// </summary>
	public sealed class CopySecurityRoleService : ICopySecurityRoleService
	{
		private readonly IServiceProvider provider;

		public CopySecurityRoleService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<SecurityRole> CopyAsync(SecurityRole sourceRole, StandardName newName, StandardText newDescription)
		{
			if (sourceRole == null) throw new ArgumentNullException(nameof(sourceRole));

			var repository = provider.GetService<ISecurityRoleRepository>();
			if (await repository.ExistsAsync(newName))
				throw new DuplicatedSecurityRoleException(newName);

			return SecurityRole.Factory.CopyFrom(sourceRole, EntityId.NextId(), newName, newDescription);
		}
	}
}
