/*
 * Reacts to a batch deletion of PBS items by deleting their activity feeds and publishing one
 * combined event. It loads the feed and PBS pairs for the deleted items and indexes them by feed
 * id. It deletes those feeds through the delete service, then pairs each successful deletion with
 * the PBS it belonged to. The response carries a recorder holding a single
 * MultiplePBSActivityFeedDeleted event.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureDeleted : Common.DomainEventHandlerBase, IDomainEventHandler<MultipleProposalBreakdownStructureDeleted>
	{
		public OnProposalBreakdownStructureDeleted(IServiceProvider provider) : base(provider)
		{
		}

		public async Task<DomainEventResponse> HandleAsync(MultipleProposalBreakdownStructureDeleted @event, IDomainContext context)
		{
			var user = context.GetDomainContext().User;
			var repository = Provider.GetService<IProposalBreakdownStructureActivityRepository>();
			var service = Provider.GetService<Collaboration.Services.IDeleteMultiplePBSActivityFeedService>();
			var results = await repository.FindByPBSListAsync(@event.DeletedItems);
			// Keyed by feed id so that deleted feeds can be matched back to their PBS.
			// ToDictionary throws if two results share a feed id.
			var feedPBSData = results.ToDictionary(r => r.Item1.Id);
			var response = await service.DeleteAsync(feedPBSData.Keys);

			// Select is deferred, so the cast and dictionary lookup run only when the wrapped
			// sequence is enumerated, not here. Feeds missing from response.Success produce no
			// wrapped event.
			var wrappedEvents = response.Success.Select(s =>
			{
				var feed = (ProposalBreakdownStructureActivityFeed)s.Aggregate;
				var pbs = feedPBSData[feed.Id].Item2;

				return new DomainEvents.ProposalBreakdownStructureActivityFeedDeleted(feed, pbs);
			});

			var recorder = new EventRecorder();
			recorder.Record(new DomainEvents.MultiplePBSActivityFeedDeleted(wrappedEvents));

			return new DomainEventResponse(recorder);
		}
	}
}
