/*
 * Leaf tree node for a task that calls the visitor's TaskNode overloads of Enter, Visit and Leave;
 * the constructor is private, so instances come only from Factory.Create.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public sealed class TaskNode : LeafNode
    {
        private TaskNode(TaggableComponent component) : base(component) { }
        public override void Enter(ITaggableVisitor visitor) { visitor.Enter(this); }
        protected override void AcceptCore(ITaggableVisitor visitor) { visitor.Visit(this); }
        public override void Leave(ITaggableVisitor visitor) { visitor.Leave(this); }

        public static class Factory
        {
            public static TaskNode Create(TaggableComponent component)
            {
                return new TaskNode(component);
            }
        }
    }
}
