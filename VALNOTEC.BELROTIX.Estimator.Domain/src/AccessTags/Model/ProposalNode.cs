/*
 * Composite tree node for a proposal that calls the visitor's ProposalNode overloads of Enter,
 * Visit and Leave; the constructor is private, so instances come only from Factory.Create.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class ProposalNode : CompositeNode
    {
        private ProposalNode(TaggableComponent component) : base(component) { }
        public override void Enter(ITaggableVisitor visitor) { visitor.Enter(this); }
        protected override void AcceptCore(ITaggableVisitor visitor) { visitor.Visit(this); }
        public override void Leave(ITaggableVisitor visitor) { visitor.Leave(this); }

        public static class Factory
        {
            public static ProposalNode Create(TaggableComponent component)
            {
                return new ProposalNode(component);
            }
        }
    }
}
