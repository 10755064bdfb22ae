/*
 * Renames an access tag after rejecting null arguments and any name that the repository reports as
 * already existing.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
	public sealed class RenameAccessTagService : IRenameAccessTagService
	{
		private readonly IServiceProvider provider;

		public RenameAccessTagService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task RenameAsync(AccessTag accessTag, StandardName name)
		{
			if (accessTag == null) throw new ArgumentNullException(nameof(accessTag));

			if (name == null) throw new ArgumentNullException(nameof(name));

			var repository = provider.GetService<IAccessTagRepository>();

			// The check is by name alone. If ExistsAsync counts the tag itself, renaming a tag to
			// its current name also throws.
			if (await repository.ExistsAsync(name))
				throw new DuplicatedAccessTagException(name);

			// Only the tag object is changed; this method makes no repository call to save it.
			accessTag.Update(name);
		}
	}
}
