/*
 * Three callbacks, each given the TravelExpenseDefinition concerned, for attach, detach and
 * change.
 */
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ITravelExpenseDefinitionChangeListener
    {
        void OnAttached(TravelExpenseDefinition source);
        void OnDetached(TravelExpenseDefinition source);
        void OnChanged(TravelExpenseDefinition source);
    }
}
