/*
 * Internal contract for resource group assignment definitions. It sets the resource group, reports
 * the base amount level, and returns the CerTableElement for a given resource group.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreResourceGroupAssignmentDefinition : IResourceGroupAssignmentDefinition, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, INameProvider
    {
        void SetResourceGroup(ResourceGroup value);
        ResourceGroupBaseLevel GetBaseAmountLevel();
        CerTableElement GetTableElement(ResourceGroup value);
    }
}
