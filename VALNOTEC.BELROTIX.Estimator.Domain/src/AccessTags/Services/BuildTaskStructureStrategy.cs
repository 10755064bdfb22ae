/*
 * Builds a small node tree for one task: the master component becomes the root node, with its kind
 * chosen by CreateFrom from its type, and the target becomes a task node added beneath it.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;


namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services
{
    public sealed class BuildTaskStructureStrategy : CompositeStructureBuilder, IBuildCompositeStructureStrategy
    {
        public Node Build(TaggableComponent target, TaggableComponent master,
            IEnumerable<TaggableComponent> components)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            if (master == null)
            {
                throw new ArgumentNullException(nameof(master));
            }
            // The target is wrapped as a task node whatever its own Type is; only the master goes
            // through the type switch.
            var task = TaskNode.Factory.Create(target);
            var node = CreateFrom(master);
            AddNode(node, task);
            return node;
        }
    }
}
