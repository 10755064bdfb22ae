using VALNOTEC.BelroTix.Data;
using VALNOTEC.Core.Collections;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.Operations;
using VALNOTEC.BelroTix.Model.Replication;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// Internal material contract that adds direct access to the cost source collection.
    /// </summary>
    internal interface IMaterialClass : IMaterial, IMaterialLibraryComponent, ICoreComponent, ITrackableComponent, ISecureComponent, IBaseMaterial, IBusinessObject, ICoreEditableObject, ICoreObject, IBOComponent, ICurrencyProvider, ICustomFieldContainer, IStandardObject, IIdProvider, IEditableNameProvider, INameProvider, IEditableDescriptionProvider, IDescriptionProvider, ILibraryCurrencyChangeTarget
    {
        /// <summary>
        /// Settable, so assigning a new value replaces the whole cost source collection at once.
        /// </summary>
        MaterialCostSourceCollection costSources { get; set; }
    }
}
