/*
 * Turns a flat set of taggable components, linked only by each one's Container id, into a tree of
 * nodes. Proposal and proposal-template components become proposal nodes, PBS components become
 * PBS nodes and task components become task nodes; any other type stops the build with
 * InvalidOperationException. A derived class wraps its components as stackable items, then calls
 * GetStructure with a root component. GetStructure walks the containment depth-first with two
 * stacks and attaches each node it finds to its container's node through AddNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public class CompositeStructureBuilder
    {
        /// <summary>
        /// Pairs a component with the node built for it once at creation, so the node that receives
        /// children is the same instance that gets attached to its parent.
        /// </summary>
        protected sealed class StackableComponent
        {
            private StackableComponent(Node node, TaggableComponent component)
            {
                Node = node;
                Component = component;
            }

            public Node Node { get; }

            public TaggableComponent Component { get; }

            public static StackableComponent Create(TaggableComponent component)
            {
                return new StackableComponent(CreateNode(component), component);
            }

            private static Node CreateNode(TaggableComponent component)
            {
                if(component.Type == ComponentType.Proposal || component.Type == ComponentType.ProposalTemplate)
                {
                    return ProposalNode.Factory.Create(
                        component
                    );
                }
                else if(component.Type == ComponentType.PBS)
                {
                    return PBSNode.Factory.Create(
                        component
                    );
                }
                else if(component.Type == ComponentType.Task)
                {
                    return TaskNode.Factory.Create(
                        component
                    );
                }
                throw new InvalidOperationException();
            }
        }

        protected static IEnumerable<StackableComponent> GetStackableComponents(IEnumerable<TaggableComponent> components)
        {
            // ToArray builds every node once, so the repeated scans of the collection in
            // GetStructure see the same node instances instead of building new ones.
            return components.Select(c => StackableComponent.Create(c)).ToArray();
        }

        protected Node GetStructure(TaggableComponent root, IEnumerable<StackableComponent> collection)
        {
            // s holds items still to visit, and a container stays on it until its subtree is done;
            // lineage holds the chain of open ancestors, and its top is the parent of the item
            // being peeked.
            var s = new Stack<StackableComponent>();
            var lineage = new Stack<StackableComponent>();
            var rootNode = StackableComponent.Create(root);
            s.Push(rootNode);
            // Example: root R, with A and B contained in R and C contained in A. R opens and
            // pushes B then A; A opens and is attached to R; C is a leaf and is attached to A; A
            // is peeked again and closes; B is attached to R; R closes, giving R[A[C], B].
            while (s.Any())
            {
                var item = s.Peek();
                var children = collection
                    .Where(
                        c => c.Component.Container == item.Component.Id
                    );
                if (children.Any())
                {
                    var top = PeekOrDefault(lineage);
                    // top != item marks the first visit of a container; after all its children
                    // have been popped it is peeked again, finds itself on top of lineage and is
                    // closed.
                    if (top != item)
                    {
                        lineage.Push(item);
                        // Children are pushed in reverse, so the first child in collection order
                        // is visited first.
                        PushReverse(s, children.ToList());
                        // top can be NULL when live is root
                        if (top == null)
                        {
                            continue;
                        }
                        // Checks that a node is attached only under the node of the component it
                        // names as its Container; a container is attached on its first visit,
                        // before its own children.
                        if (item.Node.Component.Container != top.Node.Component.Id)
                        {
                            throw new InvalidOperationException();
                        }
                        AddNode(
                            top.Node, item.Node
                        );
                        continue;
                    }
                    else
                    {
                        // Closing removes the container from lineage, and the s.Pop below removes
                        // it from the visit stack.
                        lineage.Pop();
                    }
                }
                else
                {
                    var top = PeekOrDefault(lineage);
                    // A root with no children has no open ancestor, so nothing is attached and the
                    // returned node has no children.
                    if (top != null && top != item)
                    {
                        if (item.Node.Component.Container != top.Node.Component.Id)
                        {
                            throw new InvalidOperationException();
                        }
                        AddNode(
                            top.Node, item.Node
                        );
                    }
                }
                s.Pop();
            }
            return rootNode.Node;
        }

        /// <summary>
        /// A parent that is not a CompositeNode gives null from the as-cast, and the Add call then
        /// throws NullReferenceException.
        /// </summary>
        protected static void AddNode(Node parent, Node node)
        {
            (parent as CompositeNode).Add(node);
        }

        /// <summary>
        /// Uses the same type-to-node mapping as StackableComponent but returns the bare node.
        /// </summary>
        protected static Node CreateFrom(TaggableComponent component)
        {
            if(component.Type == ComponentType.Proposal || component.Type == ComponentType.ProposalTemplate)
            {
                return ProposalNode.Factory.Create(component);
            }
            if(component.Type == ComponentType.PBS)
            {
                return PBSNode.Factory.Create(component);
            }
            if(component.Type == ComponentType.Task)
            {
                return TaskNode.Factory.Create(component);
            }
            throw new InvalidOperationException();
        }

        
        private static StackableComponent PeekOrDefault(Stack<StackableComponent> s)
        {
            return s.Count == 0 ? null : s.Peek();
        }   

        private static void PushReverse(Stack<StackableComponent> s, List<StackableComponent> list)
        {
            foreach(var item in list.ToArray().Reverse())
            {
                s.Push(item);
            }
        }
    }
}
