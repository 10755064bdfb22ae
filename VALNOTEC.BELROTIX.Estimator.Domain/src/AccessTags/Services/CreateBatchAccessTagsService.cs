/*
 * Creates many access tags in one call and returns one result per input item. Each name is checked
 * against the repository, and each new tag is handed to Create. A failure on one item does not
 * stop the batch: its message is recorded against that item's Id and the loop moves on.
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
	/// <summary>
	/// Raw input for one tag in a batch. The caller supplies Id, and Name and Description go to the
	/// tag factory as plain strings.
	/// </summary>
	public class CreateInnerBatchAccessTagData
	{
		public CreateInnerBatchAccessTagData(Guid id, string name, string description)
		{
			Id = id;
			Name = name;
			Description = description;
		}

		public Guid Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
	}

	public sealed class CreateBatchAccessTagsService : ICreateBatchAccessTagsService
	{
		private readonly IServiceProvider provider;

		public CreateBatchAccessTagsService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchAccessTagData[] accessTags)
		{
			if (accessTags == null)
			{
				throw new ArgumentNullException(nameof(accessTags));
			}

			var accessTagRepository = provider.GetService<IAccessTagRepository>();

			var success = new List<DomainSuccessResult>();
			var failed = new List<DomainFailResult>();

			foreach (var accessTag in accessTags)
			{
				try
				{
					// Names are checked only through ExistsAsync. Two inputs with the same name
					// are caught only if that call sees the tag that Create added earlier in this
					// loop.
					if (await accessTagRepository.ExistsAsync(accessTag.Name))
						throw new DuplicatedAccessTagException(accessTag.Name);

					AccessTag domain = AccessTag.Factory.Create(accessTag.Id, accessTag.Name, accessTag.Description);

					accessTagRepository.Create(domain);

					success.Add(new DomainSuccessResult(domain));
				}
				catch (Exception e)
				{
					// Any exception from the check, the factory or Create becomes a failed entry.
					// For example, three inputs where the second name is taken give two successes
					// and one failure.
					failed.Add(new DomainFailResult(accessTag.Id, e.Message));
				}
			}

			return new BatchDomainResult()
			{
				Success = success,
				Failed = failed
			};
		}
	}
}
