/*
 * Two resource field rule bases, one with an entity type and one with only a parent. Both return
 * the ResourceFieldDefinitions of the proposal that the owning entity's context leads to.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class PrpResourceFieldsRules<TEntity, TParent> :
            ResourceFieldsRulesBase<TEntity, TParent>
            where TEntity : IBusinessObject
            where TParent : IBOComponent {

        protected PrpResourceFieldsRules(TParent parent) : base(parent) { }

        public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions {
            [DebuggerStepThrough]
            get {
                // The entity form uses the entity's ComponentContext. The lookup runs on every
                // access, so the result follows the current proposal.
                return this.GetEntity().ComponentContext.Proposal.ResourceFieldDefinitions;
            }
        }
    }

    public abstract class PrpResourceFieldsRules<TParent> :
        ResourceFieldsRulesBase<TParent>
        where TParent : IBOComponent {

        /// <summary>
        /// The internal constructor keeps subclasses of this parent-only form inside the assembly;
        /// the entity form's constructor is protected.
        /// </summary>
        internal PrpResourceFieldsRules(TParent parent) : base(parent) { }

        public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions {
            [DebuggerStepThrough]
            get {
                // The parent-only form reaches the proposal through GetContext() instead.
                return this.GetEntity().GetContext().Proposal.ResourceFieldDefinitions;
            }
        }
    }
}
