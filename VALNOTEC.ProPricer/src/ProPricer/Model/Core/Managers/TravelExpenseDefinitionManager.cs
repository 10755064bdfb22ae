using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class TravelExpenseDefinitionManager : BusinessEntity<Library, TravelExpenseDefinitionCollection, TravelExpenseDefinition, TravelExpenseDefinitionData, TravelExpenseDefinitionDataBuffer, BOEditContext<TravelExpenseDefinitionDataBuffer>>.BMManager
  {
    private TravelExpenseDefinitionManager()
    {}

    protected override TravelExpenseDefinitionCollection GetCollectionValue(Library parent)
      => parent.travelExpenses;

    protected override void SetCollectionValue(Library parent, TravelExpenseDefinitionCollection value)
      => parent.travelExpenses = value;
  }
}
