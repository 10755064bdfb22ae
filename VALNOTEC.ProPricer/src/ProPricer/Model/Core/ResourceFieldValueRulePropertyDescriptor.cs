/*
 * Base class for resource-field value-rule descriptors. It fixes the field-definition source to
 * the context library's ResourceFieldDefinitions and seals that override.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class ResourceFieldValueRulePropertyDescriptor<TObject> : ResourceFieldValueRulePropertyDescriptorBase<TObject>
	where TObject : IBOComponent
	{
		protected static readonly BOCorePropertyId DefaultBaseId = PropertyIds.ResourceField;

		internal ResourceFieldValueRulePropertyDescriptor(BOPropertyId id) : base(id)
		{
		}

		[Pure]
		internal sealed override IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context)
		{
			return context.Library.ResourceFieldDefinitions;
		}
	}
}
