using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Services
{
	/// <summary>
	/// Deletes the given roles and sorts each id into success, failed or not found; a role still
	/// assigned to a user fails with the reason.
	/// </summary>
	public sealed class DeleteBatchSecurityRoleService : IDeleteBatchSecurityRoleService
	{
		private readonly IServiceProvider provider;

		public DeleteBatchSecurityRoleService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<BatchDomainResult> DeleteAsync(EntityId[] proposals)
		{
			if (proposals == null)
			{
				throw new ArgumentNullException(nameof(proposals));
			}

			var repository = provider.GetService<ISecurityRoleRepository>();

			List<DomainSuccessResult> successList = new List<DomainSuccessResult>();
			List<DomainFailResult> failedList = new List<DomainFailResult>();
			List<DomainNotFoundResult> notFoundList = new List<DomainNotFoundResult>();
			foreach (var id in proposals)
			{
				var role = await repository.FindByAsync(id);
				if (role == null)
				{
					notFoundList.Add(new DomainNotFoundResult(id));
					continue;
				}

				try
				{
					if (!await repository.CanDeleteAsync(role))
						throw new UsedSecurityRoleCantBeDeletedException(role);

					SecurityRole.Delete(role, r => repository.Delete(r));

					successList.Add(new DomainSuccessResult(role));
				}
				catch (Exception e)
				{
					failedList.Add(new DomainFailResult(role.Id, e.Message));
				}
			}

			return new BatchDomainResult
			{
				Success = successList,
				Failed = failedList,
				NotFound = notFoundList
			};
		}
	}
}
