/*
 * Holds a definition's derivative resources; Parent narrows to the owning definition, and Clear
 * empties it.
 */
namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceGroupAssignmentDerivativeResourceDefinitionCollection<out TObject> : IBusinessObjectCollection<TObject> where TObject : class, IResourceGroupAssignmentDerivativeResourceDefinition {
        new IResourceGroupAssignmentDefinition Parent { get; }
        
        void Clear();
    }
}
