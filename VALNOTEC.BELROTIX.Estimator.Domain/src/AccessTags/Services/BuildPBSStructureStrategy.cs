/*
 * Three strategies turn a set of taggable components into a Node tree using shared
 * CompositeStructureBuilder helpers. Each one filters the components down to stackable ones and
 * builds the structure under the target. The PBS strategy requires a master and attaches that
 * structure beneath a tree created from the master. The two proposal strategies reject any master
 * and return the target's structure unchanged.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class BuildPBSStructureStrategy : CompositeStructureBuilder, IBuildCompositeStructureStrategy
    {
        public Model.Node Build(TaggableComponent target, TaggableComponent master, IEnumerable<TaggableComponent> components)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            if (master == null)
            {
                throw new ArgumentException(nameof(master));
            }

            IEnumerable<StackableComponent> stackableComponents = GetStackableComponents(components);
            // The target's structure is built first so that AddNode can attach it beneath the
            // master tree, which means the returned root is the master, not the target.
            Node compositeStructure = GetStructure(target, stackableComponents);
            Node tree = CreateFrom(master);
            AddNode(tree, compositeStructure);
            return tree;
        }
    }

    public sealed class BuildProposalStructureStrategy : CompositeStructureBuilder, IBuildCompositeStructureStrategy
    {
        public Node Build(TaggableComponent target, TaggableComponent master, IEnumerable<TaggableComponent> components)
        {
            if (master != null)
            {
                // A proposal structure has no master above it, so passing one is rejected instead
                // of being silently ignored.
                throw new ArgumentException(nameof(master));
            }

            IEnumerable<StackableComponent> stackableComponents = GetStackableComponents(components);
            return GetStructure(target, stackableComponents);
        }
    }

    public sealed class BuildProposalTemplateStructureStrategy : CompositeStructureBuilder, IBuildCompositeStructureStrategy
    {
        public Node Build(TaggableComponent target, TaggableComponent master, IEnumerable<TaggableComponent> components)
        {
            if (master != null)
            {
                throw new ArgumentException(nameof(master));
            }

            IEnumerable<StackableComponent> stackableComponents = GetStackableComponents(components);
            return GetStructure(target, stackableComponents);
        }
    }
}
