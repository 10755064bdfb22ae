/*
 * Assigns a rate band to a travel item from the rate band library of the travel's proposal. It
 * throws when an argument is null or the band is not in that library.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;


namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  public sealed class UpdateTravelRateBandService : IUpdateTravelRateBandService
  {
    private readonly IServiceProvider provider;

    public UpdateTravelRateBandService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }

    public async Task UpdateAsync(Travel travel, EntityId rateBand)
    {
      if (travel == null)
      {
        throw new ArgumentNullException(nameof(travel));
      }

      if (rateBand == null)
      {
        throw new ArgumentNullException(nameof(rateBand));
      }

      var library = await provider.GetService<IRateBandLibraryRepository>()
        .FindByProposalAsync(travel.Proposal);

      // The id must match a band in this proposal's library, or RateBandNotFoundException is
      // thrown.
      var element = library.GetRateBandBy(rateBand)
        ?? throw new RateBandNotFoundException(rateBand);

      // The band's name is taken from the element's InputType cast to a string, and its id from
      // the library element.
      travel.AssignRateBand(
        RateBandInfo.Create(
          NullableId.Create(element.Id)
          , new StandardName((string)element.InputType)
          , false)
      );
    }
  }
}
