/*
 * Internal resource field definition contract that adds two checks: AllowAddToList, and
 * AnyTextPatterns, which reports whether the definition has any text patterns.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreResourceFieldDefinition : IResourceFieldDefinition, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, IIdProvider, IEditableNameProvider, INameProvider, IPositionProvider
    {
        bool AllowAddToList();
        bool AnyTextPatterns();
    }
}
