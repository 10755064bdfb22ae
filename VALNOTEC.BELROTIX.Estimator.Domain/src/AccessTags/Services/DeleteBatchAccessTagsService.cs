/*
 * Deletes access tags by id and sorts each id into success, failed or not found. A missing tag is
 * recorded as not found without an exception. A tag still in use is refused by a throw, and the
 * per-item catch turns that into a failed entry.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
	public sealed class DeleteBatchAccessTagsService : IDeleteBatchAccessTagsService
	{
		private readonly IServiceProvider provider;

		public DeleteBatchAccessTagsService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<BatchDomainResult> DeleteAsync(EntityId[] accessTags)
		{
			if (accessTags == null)
			{
				throw new ArgumentNullException(nameof(accessTags));
			}

			var accessTagRepository = provider.GetService<IAccessTagRepository>();

			List<DomainSuccessResult> successList = new List<DomainSuccessResult>();
			List<DomainFailResult> failedList = new List<DomainFailResult>();
			List<DomainNotFoundResult> notFoundList = new List<DomainNotFoundResult>();
			foreach (var id in accessTags)
			{
				// The lookup runs outside the try, so an exception from FindByIdAsync is not
				// caught and ends the whole batch.
				var tag = await accessTagRepository.FindByIdAsync(id);
				if (tag == null)
				{
					notFoundList.Add(new DomainNotFoundResult(id));
					continue;
				}

				try
				{
					// The in-use check must come before Delete, so a tag still in use throws
					// AccessTagIsUsedException and never reaches Delete.
					if (await accessTagRepository.IsInUseAsync(tag.Id)) throw new AccessTagIsUsedException();

					accessTagRepository.Delete(tag);

					successList.Add(new DomainSuccessResult(tag));
				}
				catch (Exception e)
				{
					// The message is stored under the found tag's Id, and the remaining ids are
					// still processed.
					failedList.Add(new DomainFailResult(tag.Id, e.Message));
				}
			}

			// Unlike the create batch, this result also fills NotFound.
			var result = new BatchDomainResult
			{
				Success = successList,
				Failed = failedList,
				NotFound = notFoundList
			};

			return result;
		}
	}
}
