/*
 * Holds the set of fields related under one owner: either a field's own related list or, with no
 * field given, a list owned only by the map. Add and Remove go through a SetBuffer, so an item
 * that is already present or absent changes nothing. Only a real change calls the owning field's
 * OnRelatedFieldsChanged, which may add that field to its own parent list or remove it. GetAll
 * flattens the whole relation tree below this list.
 */
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ResourceInfoMapRelatedFieldCollection : IReadOnlyCollection<ResourceInfoMapField>, IEnumerable<ResourceInfoMapField>, IEnumerable
    {
        internal SetBuffer<ResourceInfoMapField> items = new SetBuffer<ResourceInfoMapField>();

        internal ResourceInfoMapRelatedFieldCollection(ResourceInfoMap parent, ResourceInfoMapField field = null)
        {
            Parent = parent;
            Field = field;
        }

        internal void Dispose()
        {
        }

        public ResourceInfoMap Parent { get; }

        public ResourceInfoMapField Field { get; }

        public Proposal ParentProposal => Parent.Parent;

        public int Count => items.Count;

        public bool Any()
        {
            return items.Count > 0;
        }

        public IEnumerator<ResourceInfoMapField> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Depth-first walk over related fields at every level, using an explicit stack of
        /// enumerators instead of recursion.
        /// </summary>
        public IEnumerable<ResourceInfoMapField> GetAll()
        {
            DequeBuffer<IEnumerator<ResourceInfoMapField>> stack = new DequeBuffer<IEnumerator<ResourceInfoMapField>>();
            IEnumerator<ResourceInfoMapField> en = GetEnumerator();
            while (true)
            {
                // When the current level runs out, the enumerator of the level above resumes where
                // it stopped; an empty stack ends the walk.
                while (!en.MoveNext())
                {
                    if (!stack.TryPop(out en))
                    {
                        yield break;
                    }
                }
                yield return en.Current;
                // Each field is yielded before its own related fields: if this list yields A then
                // C, and A's list yields B, the order is A, B, C.
                if (en.Current.RelatedFields.Any())
                {
                    stack.Push(en);
                    en = en.Current.RelatedFields.GetEnumerator();
                }
            }
        }

        /// <summary>
        /// Only a real change in membership notifies the owning field, which then updates its own
        /// relations and Id.
        /// </summary>
        internal void Add(ResourceInfoMapField item)
        {
            if (items.Put(item))
            {
                // With no owning field, nothing is notified.
                Field?.OnRelatedFieldsChanged();
            }
        }

        internal void Remove(ResourceInfoMapField item)
        {
            if (items.Remove(item))
            {
                Field?.OnRelatedFieldsChanged();
            }
        }
    }
}
