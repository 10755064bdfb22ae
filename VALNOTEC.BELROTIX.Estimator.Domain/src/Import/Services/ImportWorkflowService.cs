using System;
using System.Diagnostics.CodeAnalysis;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
	using Workflow = VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.Workflow;

	/// <summary>
	/// Import service for <see cref="Workflow"/>.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public sealed class ImportWorkflowService : IImportWorkflowService
	{
		private readonly IServiceProvider provider;

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="provider"><see cref="IServiceProvider"/></param>
		public ImportWorkflowService(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
		}

		/// <inheritdoc />
		public Workflow Import(EntityId proposalId)
		{
			if (proposalId == null)
			{
				throw new ArgumentNullException(nameof(proposalId));
			}

			// The workflow admin is the user of the current domain context, not anyone taken from
			// the imported data.
			DomainContext domainContext = provider.GetService<IDomainDispatcher>().Context.GetDomainContext();

			// Unlike the other imports, the workflow gets a fresh id instead of one from the
			// source, and is always created with its link disabled.
			Workflow workflow = Workflow.Factory.Create(EntityId.NextId(), proposalId, WorkflowLinkType.Disabled, new[] { new WorkflowAdmin(domainContext.UserId) });

			IWorkflowRepository repository = provider.GetService<IWorkflowRepository>();
			// Each call creates a new workflow, so importing twice for one proposal stores two.
			repository.Create(workflow);

			return workflow;
		}
	}
}
