/*
 * Base class for resource-field value-filter descriptors. It seals the field-definition lookup to
 * the context library's ResourceFieldDefinitions, so no subclass can change it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class ResourceFieldValueFilterPropertyDescriptor<TObject> : ResourceFieldValueFilterPropertyDescriptorBase<TObject>
		where TObject : IBOComponent
	{
		protected static readonly BOCorePropertyId DefaultBaseId = PropertyIds.ResourceField;

		internal ResourceFieldValueFilterPropertyDescriptor(BOPropertyId id) : base(id)
		{
		}

		[Pure]
		internal sealed override IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context)
		{
			return context.Library.ResourceFieldDefinitions;
		}
	}
}
