/*
 * Sets a local custom field value on a travel item. It loads the field definition by id, then
 * finds the value inside that definition, and assigns the pair. A missing definition or a value
 * that does not belong to it throws InvalidOperationException, and null arguments throw
 * ArgumentNullException.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;


namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
  public sealed class UpdateTravelLocalFieldService : IUpdateTravelLocalFieldService
  {

    private readonly IServiceProvider provider;

    public UpdateTravelLocalFieldService(IServiceProvider provider)
    {
      this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
    }

    public async Task UpdateAsync(Travel travel, EntityId definition, EntityId value)
    {
      if (travel == null)
      {
        throw new ArgumentNullException(nameof(travel));
      }

      if (definition == null)
      {
        throw new ArgumentNullException(nameof(definition));
      }

      if (value == null)
      {
        throw new ArgumentNullException(nameof(value));
      }

      var definitionTemp = await provider.GetService<ILocalResourceCustomFieldRepository>()
        .FindByAsync(definition)
        ?? throw new InvalidOperationException("Local field not found.");

      // The value is searched only within the loaded definition, so a value id from another field
      // is rejected.
      var valueTemp = definitionTemp.FindValue(value)
        ?? throw new InvalidOperationException("Local field value not found.");

      travel.AssignLocalField(
        LocalResourceFieldInfo.Create(definitionTemp.Id, valueTemp.Id));
    }
  }
}
