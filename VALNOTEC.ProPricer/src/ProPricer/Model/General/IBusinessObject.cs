/*
 * Editable core object that knows its parent BusinessObjectCollection and its descriptor, and
 * indexes its BOProperty values by BOPropertyId. Its Component hides the inherited member with a
 * BusinessObject type.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBusinessObject: ICoreEditableObject
    {
        BusinessObjectCollection ParentCollection { get; }

        new BusinessObject Component { get; }

        BODescriptor ComponentDescriptor { get; }
        BOProperty this[BOPropertyId propertyId] { get; }
    }
}
