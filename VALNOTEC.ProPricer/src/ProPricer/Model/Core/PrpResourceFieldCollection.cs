/*
 * Two resource field collection bases, one with an entity type and one with only a parent. Both
 * take their field definitions from the proposal that is reached through the owning entity.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
    public abstract class PrpResourceFieldCollection<TEntity, TParent> :
        ResourceFieldCollectionBase<TEntity, TParent>
        where TEntity : IBusinessObject
        where TParent : IBOComponent {

        protected PrpResourceFieldCollection(TParent parent) : base(parent) { }

        public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions {
            [DebuggerStepThrough]
            get {
                // The entity form reaches the proposal through the entity's ComponentContext. The
                // definitions are looked up on every access and are not stored here, so they
                // follow whatever proposal the context holds at the time.
                return this.GetEntity().ComponentContext.Proposal.ResourceFieldDefinitions;
            }
        }
    }

    public abstract class PrpResourceFieldCollection<TParent> :
        ResourceFieldCollectionBase<TParent>
        where TParent : IBOComponent {

        protected PrpResourceFieldCollection(TParent parent) : base(parent) { }

        public override IResourceFieldDefinitionCollection<IResourceFieldDefinition> Definitions {
            [DebuggerStepThrough]
            get {
                // The parent-only form gets the proposal through GetContext() instead of
                // ComponentContext.
                return this.GetEntity().GetContext().Proposal.ResourceFieldDefinitions;
            }
        }
    }
}
