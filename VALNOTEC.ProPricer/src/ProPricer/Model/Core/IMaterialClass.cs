/*
 * Internal material class contract that combines material, library, custom field, currency, naming
 * and library currency change contracts, and adds a settable collection of material cost sources.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IMaterialClass : IMaterial, IMaterialLibraryComponent, ICoreComponent, ITrackableComponent, ISecureComponent, IBaseMaterial, IBusinessObject, ICoreEditableObject, ICoreObject, IBOComponent, ICurrencyProvider, ICustomFieldContainer, IStandardObject, IIdProvider, IEditableNameProvider, INameProvider, IEditableDescriptionProvider, IDescriptionProvider, ILibraryCurrencyChangeTarget
    {
        MaterialCostSourceCollection costSources { get; set; }
    }
}
