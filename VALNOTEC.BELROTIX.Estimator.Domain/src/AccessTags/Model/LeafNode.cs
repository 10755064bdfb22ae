/*
 * Base for nodes without children: Accept runs Enter, the node's own visit and Leave, with Leave
 * in a finally block, and GetNodeCount is always zero.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public abstract class LeafNode : Node 
    {
        protected LeafNode(TaggableComponent component) : base(component) { }
 
        public override int GetNodeCount(bool includeSubNodes) { return 0; }

        public override void Accept(ITaggableVisitor visitor)
        {
            Enter(visitor);
            try
            {
                AcceptCore(visitor);
            }
            finally
            {
                Leave(visitor);
            }
        }

        protected abstract void AcceptCore(ITaggableVisitor visitor);
    }
}
