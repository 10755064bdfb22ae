/*
 * Points a travel item at a new destination taken from the proposal's travel rate table. It first
 * checks that every argument is non-null. It then loads the rate table for the proposal and throws
 * if there is no table or the destination is not in it. It assigns the destination and then
 * rebuilds the travel's resource identity from the destination's resource and resource fields.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;


namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  public sealed class UpdateTravelDestinationService : IUpdateTravelDestinationService
  {
    private readonly IServiceProvider provider;

    public UpdateTravelDestinationService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }

    public async Task UpdateAsync(Proposal proposal, Travel travel, EntityId destination)
    {
      if (proposal == null)
      {
        throw new ArgumentNullException(nameof(proposal));
      }

      if (travel == null)
      {
        throw new ArgumentNullException(nameof(travel));
      }

      if (destination == null)
      {
        throw new ArgumentNullException(nameof(destination));
      }

      // The rate table is found by the proposal id, not by the travel, so the destination must
      // belong to this proposal's table.
      var rateTable = await provider.GetService<ITravelRateTableRepository>().FindByProposalAsync(proposal.Id)
        ?? throw new TravelRateTableNotFoundException(proposal.Id);

      var element = rateTable.GetDestination(destination)
        ?? throw new DestinationNotFoundException(destination);

      travel.AssignDestination(element.Destination);

      // The indirect pool, rate band and accounting calendar are given as empty values, and the
      // local field list is empty. Only the destination's resource and its resource fields feed
      // the new identity.
      var identity = ResourceIdentity.Factory.Create(
        element.Resource, IndirectPoolInfo.Empty, RateBandInfo.Empty
        , element.GetResourceFieldInfoList()
        , new System.Collections.Generic.List<LocalResourceFieldInfo> { }
        , AccountingCalendarInfo.Empty);

      travel.Update(identity);
    }
  }
}
