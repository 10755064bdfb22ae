/*
 * Two resource field filter bases, one with an entity type and one with only a parent. Both
 * resolve their definitions to the ResourceFieldDefinitions of the proposal reached through the
 * owning entity.
 */
using System.Diagnostics;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class PrpResourceFieldsFilter<TEntity, TParent> :
        ResourceFieldsFilterBase<TEntity, TParent>
        where TEntity : IBusinessObject
        where TParent : IBOComponent {

        protected PrpResourceFieldsFilter(TParent parent) : base(parent) { }

        public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions {
            [DebuggerStepThrough]
            get {
                // The entity form goes through the entity's ComponentContext. The definitions are
                // looked up on every access and are not cached here.
                return this.GetEntity().ComponentContext.Proposal.ResourceFieldDefinitions;
            }
        }
    }

    public abstract class PrpResourceFieldsFilter<TParent> :
        ResourceFieldsFilterBase<TParent>
        where TParent : IBOComponent {

        /// <summary>
        /// The internal constructor limits this parent-only form to subclasses within the assembly,
        /// unlike the protected constructor of the entity form.
        /// </summary>
        internal PrpResourceFieldsFilter(TParent parent) : base(parent) { }

        public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions {
            [DebuggerStepThrough]
            get {
                // The parent-only form reaches the proposal through GetContext().
                return this.GetEntity().GetContext().Proposal.ResourceFieldDefinitions;
            }
        }
    }
}
