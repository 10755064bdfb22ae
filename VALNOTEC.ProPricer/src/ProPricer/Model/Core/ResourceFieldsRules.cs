/*
 * Two abstract rule bases, one generic over entity and parent and one over parent alone, each
 * override Definitions. Each override returns the resource field definitions of the library
 * reached from the current entity. Both call GetEntity() on every read, so the result follows the
 * current entity's library. Both declare a non-null Contract.Ensures.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Skeleton")]
	public abstract class ResourceFieldsRules<TEntity, TParent> : ResourceFieldsRulesBase<TEntity, TParent>
		where TEntity : IBusinessObject
		where TParent : IBOComponent
	{
		protected ResourceFieldsRules(TParent parent) : base(parent)
		{
		}

		/// <summary>
		/// Like the filters, these rules read definitions from the library of the entity's
		/// component context.
		/// </summary>
		public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions
		{
			[DebuggerStepThrough]
			get
			{
				Contract.Ensures(Contract.Result<IResourceFieldDefinitionCollection<IResourceFieldDefinition>>() != null);
				return GetEntity().ComponentContext.Library.ResourceFieldDefinitions;
			}
		}
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Skeleton")]
	public abstract class ResourceFieldsRules<TParent> : ResourceFieldsRulesBase<TParent>
		where TParent : IBOComponent
	{
		/// <summary>
		/// Unlike the two-parameter form's protected constructor, this one is internal, so only
		/// code that can see this assembly's internal members can derive from it.
		/// </summary>
		internal ResourceFieldsRules(TParent parent) : base(parent)
		{
		}

		/// <summary>
		/// Single-parameter rules reach the library through GetContext() rather than
		/// ComponentContext.
		/// </summary>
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
