using VALNOTEC.Core.Collections;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Internal resource group assignment definition.
    /// </summary>
    internal interface ICoreResourceGroupAssignmentDefinition : IResourceGroupAssignmentDefinition, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, INameProvider
    {
        void SetResourceGroup(ResourceGroup value);
        ResourceGroupBaseLevel GetBaseAmountLevel();
        /// <summary>
        /// Gets the CER table element that matches the given resource group.
        /// </summary>
        CerTableElement GetTableElement(ResourceGroup value);
    }
}
