/*
 * Internal contract for a derivative resource definition under a resource group assignment. It
 * reports the actual fee as a nullable double and the actual calendar, and it refreshes its
 * content from a CerTableElementDerivativeElement.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreResourceGroupAssignmentDerivativeResourceDefinition : IResourceGroupAssignmentDerivativeResourceDefinition, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, IRateTypeProvider, ICurrencyProvider, ILibraryReferenceContainer
    {
        double? GetActualFee();
        AccountingCalendar GetActualCalendar();
        void UpdateContent(CerTableElementDerivativeElement source);
    }
}
