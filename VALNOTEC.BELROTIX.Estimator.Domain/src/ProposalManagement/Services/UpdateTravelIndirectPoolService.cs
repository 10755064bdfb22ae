/*
 * Assigns an indirect pool to a travel item by looking the pool up in the indirect pool library of
 * the travel's proposal. It throws when an argument is null or the pool id is not in that library.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;


namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  public sealed class UpdateTravelIndirectPoolService : IUpdateTravelIndirectPoolService
  {
    private readonly IServiceProvider provider;

    public UpdateTravelIndirectPoolService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }

    public async Task UpdateAsync(Travel travel, EntityId indirectPool)
    {
      if (travel == null)
      {
        throw new ArgumentNullException(nameof(travel));
      }

      if (indirectPool == null)
      {
        throw new ArgumentNullException(nameof(indirectPool));
      }

      // The library is looked up through the proposal the travel belongs to, so only pools from
      // that proposal's library can be assigned.
      var library = await provider.GetService<IIndirectPoolLibraryRepository>()
        .FindByProposalAsync(travel.Proposal);

      var poolTemp = library.GetElementBy(indirectPool)
        ?? throw new IndirectPoolNotFoundException(indirectPool);

      // The assigned info is built from the library element's id rather than the id passed in.
      travel.AssignIndirectPool(
        IndirectPoolInfo.Create(NullableId.Create(poolTemp.Id), false));
    }
  }
}
