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
		/// Unlike the filters and collections, these rules read definitions from the proposal, not
		/// from the library.
		/// </summary>
		public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions
		{
			[DebuggerStepThrough]
			get
			{
				Contract.Ensures(Contract.Result<IResourceFieldDefinitionCollection<IResourceFieldDefinition>>() != null);
				return GetEntity().ComponentContext.Proposal.ResourceFieldDefinitions;
			}
		}
	}

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Skeleton")]
	public abstract class ResourceFieldsRules<TParent> : ResourceFieldsRulesBase<TParent>
		where TParent : IBOComponent
	{
		internal ResourceFieldsRules(TParent parent) : base(parent)
		{
		}

		/// <summary>
		/// Single-parameter rules still read from the library through GetContext(), unlike the
		/// two-parameter form that uses the proposal.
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
