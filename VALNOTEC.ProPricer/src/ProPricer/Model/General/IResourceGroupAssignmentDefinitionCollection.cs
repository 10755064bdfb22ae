/*
 * Definitions for resource group assignments, findable by their target ResourceGroup.
 */
using System;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceGroupAssignmentDefinitionCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IResourceGroupAssignmentDefinition {
        TObject Find(ResourceGroup resourceGroup);

        /// <summary>
        /// The provider yields the calculation order for each definition.
        /// </summary>
        void UpdateCalculationOrder(Func<TObject, Int32> provider);
    }
}
