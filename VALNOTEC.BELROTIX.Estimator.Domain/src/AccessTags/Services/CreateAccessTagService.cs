/*
 * Creates an access tag with a fresh id after asking the repository whether the name is already
 * taken.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
	public sealed class CreateAccessTagService : ICreateAccessTagService
	{
		private readonly IServiceProvider provider;

		public CreateAccessTagService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<AccessTag> CreateAsync(StandardName name, StandardText description)
		{
			// The repository is resolved from the provider on each call rather than held as a
			// field.
			var repository = provider.GetService<IAccessTagRepository>();
			if (await repository.ExistsAsync(name))
				throw new DuplicatedAccessTagException(name);

			// The new tag is only returned; this method never calls the repository's Create.
			AccessTag tag = AccessTag.Factory.Create(EntityId.NextId(), name, description);

			return tag;
		}
	}
}
