/*
 * Base class for resource-field property descriptors. It seals the field-definition source to the
 * given context's library ResourceFieldDefinitions.
 */
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class ResourceFieldPropertyDescriptor<TObject> : ResourceFieldPropertyDescriptorBase<TObject>
		where TObject : IBOComponent
	{
		/// <summary>
		/// This is the resource-field property id that subclasses can use as their base id.
		/// </summary>
		protected static readonly BOCorePropertyId DefaultBaseId = PropertyIds.ResourceField;

		internal ResourceFieldPropertyDescriptor(BOPropertyId id) : base(id)
		{
		}

		[Pure]
		internal sealed override IResourceFieldDefinitionCollection<IResourceFieldDefinition> InternalGetFieldDefinitions(IComponentContext context)
		{
			return context.Library.ResourceFieldDefinitions;
		}
	}
}
