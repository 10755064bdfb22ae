/*
 * Vendor-field descriptors built on the shared custom-field descriptor cache. They seal the
 * field-definition source to the target library's VendorFieldDefinitions.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class VendorFieldPropertyDescriptor<TDescriptor, TObject> : CustomFieldPropertyDescriptor<TDescriptor, TObject>
		where TDescriptor : VendorFieldPropertyDescriptor<TDescriptor, TObject>
		where TObject : class, IBusinessObject
	{
		internal VendorFieldPropertyDescriptor(BOPropertyId id) : base(id)
		{
		}

		internal sealed override ICustomFieldDefinitionCollection<ICustomFieldDefinition> CoreGetFieldDefinitions(Library target)
		{
			return target.VendorFieldDefinitions;
		}
	}
}
