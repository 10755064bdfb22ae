/*
 * Root of the access-tag tree, pairing each node with a required TaggableComponent and fixing the
 * visitor protocol: Enter, Accept and Leave per node, plus a count of the nodes below it.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public abstract class Node
    {
        private TaggableComponent component;

        protected Node(TaggableComponent component)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));

            this.component = component;
        }

        public TaggableComponent Component { get { return component; } }

        public abstract void Enter(ITaggableVisitor visitor);

        public abstract void Accept(ITaggableVisitor visitor);

        public abstract void Leave(ITaggableVisitor visitor);

        public abstract int GetNodeCount(bool includeSubNodes);
    }
}
