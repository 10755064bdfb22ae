/*
 * Base for tree nodes that own child nodes. Accept calls Enter, then the node's own visit, then
 * each child's Accept in insertion order, and finally Leave. Leave sits in a finally block, so it
 * runs even when a visit throws. Each child can be added only once, and children are compared by
 * reference because no node class overrides equality.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public abstract class CompositeNode : Node
    {
        private List<Node> nodes;

        protected CompositeNode(TaggableComponent component) : base(component)
        {
            nodes = new List<Node>();
        }

        public override void Accept(ITaggableVisitor visitor)
        {
            Enter(visitor);
            try
            {
                AcceptCore(visitor);
                foreach (var node in nodes)
                {
                    node.Accept(visitor);
                }
            }
            finally
            {
                Leave(visitor);
            }
        }

        public void Add(Node node)
        {
            if (nodes.Contains(node))
                throw new InvalidOperationException();

            nodes.Add(node);
        }

        public IEnumerable<Node> GetNodes() 
        {
            return nodes;
        }

        protected abstract void AcceptCore(ITaggableVisitor visitor);

        /// <summary>
        /// Counts the direct children, and with includeSubNodes adds each child's own count: two
        /// children, one of them holding three tasks, give 2 + 3 + 0 = 5.
        /// </summary>
        public override int GetNodeCount(bool includeSubNodes)
        {
            int result = nodes.Count;
            if (includeSubNodes)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    result += nodes[i].GetNodeCount(includeSubNodes);
                }
            }
            return result;
        }
    }
}
