using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    /// <summary>
    /// Stack of tagged ancestors whose tags a node is compared against; it also remembers the
    /// master pushed before the current top.
    /// </summary>
    public sealed class MasterTagStack
    {
        private Stack<Node> masters;
        private Node previous;

        public MasterTagStack()
        {
            masters = new Stack<Node>();
        }

        public bool Any()
        {
            return masters.Any();
        }

        public void Push(Node node)
        {
            // Pushing a node already on the stack is ignored, so previous is not overwritten by a
            // repeat push.
            if (masters.Contains(node))
            {
                return;
            }

            // On the first push previous is the node itself, so a root with no other master
            // resolves to itself.
            previous = Any() ? masters.Peek() : node;
            masters.Push(node);
        }

        public Node Pop()
        {
            Node popped = masters.Pop();
            if (Any())
            {
                previous = masters.Count > 1 ? masters.ElementAt(1) : masters.Peek();
            }
            return popped;
        }

        public Node Peek()
        {
            return masters.Peek();
        }

        /// <summary>
        /// Returns the node on top of the stack, or the previously pushed master when the top is the node itself.
        /// </summary>
        /// <param name="node">The node to find its master</param>
        public Node GetMasterOf(Node node)
        {
            if (Any())
            {
                Node peek = masters.Peek();
                if (peek != node)
                {
                    return peek;
                }

                return previous;
            }
            return previous;
        }
    }
}
