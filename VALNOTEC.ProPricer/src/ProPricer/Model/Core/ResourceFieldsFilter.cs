/*
 * Abstract resource-field filters whose Definitions come from the library's
 * ResourceFieldDefinitions. The two-parameter variant reaches the library through
 * ComponentContext; the one-parameter variant goes through GetContext().
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Skeleton")]
	public abstract class ResourceFieldsFilter<TEntity, TParent> : ResourceFieldsFilterBase<TEntity, TParent>
		where TEntity : IBusinessObject
		where TParent : IBOComponent
	{
		protected ResourceFieldsFilter(TParent parent) : base(parent)
		{
		}

		public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions
		{
			[DebuggerStepThrough]
			get
			{
				Contract.Ensures(Contract.Result<IResourceFieldDefinitionCollection<IResourceFieldDefinition>>() != null);
				// Contract.Ensures promises a non-null collection, so callers do not need a null
				// check.
				return GetEntity().ComponentContext.Library.ResourceFieldDefinitions;
			}
		}
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Skeleton")]
	public abstract class ResourceFieldsFilter<TParent> : ResourceFieldsFilterBase<TParent>
		where TParent : IBOComponent
	{
		/// <summary>
		/// This constructor is internal, which limits subclasses of this variant to this assembly.
		/// </summary>
		internal ResourceFieldsFilter(TParent parent) : base(parent)
		{
		}

		public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions
		{
			[DebuggerStepThrough]
			get
			{
				Contract.Ensures(Contract.Result<IResourceFieldDefinitionCollection<IResourceFieldDefinition>>() != null);
				return GetEntity().GetContext().Library.ResourceFieldDefinitions;
			}
		}
	}
}
