/*
 * Abstract resource-field collections that take their field definitions from the library's
 * ResourceFieldDefinitions. There are two variants, one with an entity type parameter and one
 * without.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Skeleton")]
	public abstract class ResourceFieldCollection<TEntity, TParent> : ResourceFieldCollectionBase<TEntity, TParent>
		where TEntity : IBusinessObject
		where TParent : IBOComponent
	{
		protected ResourceFieldCollection(TParent parent) : base(parent)
		{
		}

		public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions
		{
			[DebuggerStepThrough]
			get
			{
				Contract.Ensures(Contract.Result<IResourceFieldDefinitionCollection<IResourceFieldDefinition>>() != null);
				// Reaches the library through the entity's ComponentContext property.
				// Contract.Ensures declares that the result is never null.
				return GetEntity().ComponentContext.Library.ResourceFieldDefinitions;
			}
		}
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Skeleton")]
	public abstract class ResourceFieldCollection<TParent> : ResourceFieldCollectionBase<TParent>
		where TParent : IBOComponent
	{
		protected ResourceFieldCollection(TParent parent) : base(parent)
		{
		}

		public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions
		{
			[DebuggerStepThrough]
			get
			{
				Contract.Ensures(Contract.Result<IResourceFieldDefinitionCollection<IResourceFieldDefinition>>() != null);
				// Unlike the two-parameter variant, this one resolves the context through
				// GetContext() before reading the library's resource field definitions.
				return GetEntity().GetContext().Library.ResourceFieldDefinitions;
			}
		}
	}
}
