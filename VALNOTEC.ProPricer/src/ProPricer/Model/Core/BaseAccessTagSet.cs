/*
 * A node of the access tag tree: Parent, Next and FirstChild link it to its parent, next sibling
 * and first child, and Tag holds its own tag. The node without a parent is the empty set. Items
 * and GetData therefore climb Parent links and stop before reaching it: Items yields tags from
 * this node upward, and GetData collects tag ids.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.Core
{ 
    public abstract class BaseAccessTagSet<TSet, TTag> where TSet : BaseAccessTagSet<TSet, TTag> where TTag : IAccessTag
    {
        internal TSet Parent;
        internal TSet Next;
        internal TSet FirstChild;
        internal TTag Tag;

        internal BaseAccessTagSet(TSet parent, TTag tag)
        {
            Parent = parent;
            Tag = tag;
        }

        public bool IsEmpty()
        {
            return Parent == null;
        }

        public System.Collections.Generic.IEnumerable<TTag> Items()
        {
            var node = this;
            while (!node.IsEmpty())
            {
                yield return node.Tag;
                node = (TSet)node.Parent;
            }
        }

        internal DataContainer<EntityId> GetData()
        {
            var ids = new DequeBuffer<EntityId>();

            var node = (TSet)this;
            while (!node.IsEmpty())
            {
                // Adding to the front while climbing reverses the order, so the resulting
                // container lists ids from the one nearest the root down to this node.
                ids.AddToFront(node.Tag.Id);
                node = (TSet)node.Parent;
            }

            return new DataContainer<EntityId>(ids);
        }

        internal System.Collections.Generic.IEnumerable<TSet> EnumerateTree()
        {
            yield return (TSet)this;
            var stack = new DequeBuffer<TSet>();

            // Each sibling list is emitted in turn while first children are queued at the back and
            // taken from the front, so child lists come out in the order they were found.
            var set = FirstChild;
            while(true)
            {
                if (set != null)
                {
                    yield return set;
                    
                    if(set.FirstChild != null)
                        stack.Add(set.FirstChild);

                    set = set.Next;

                    if (set != null)
                        continue;
                }

                if (stack.Count == 0)
                    break;

                set = stack.RemoveFromFront();
            }
        }

    }
}
