/*
 * Maintains a tree of tag sets that shares common prefixes. Each node holds one tag, its children
 * form a singly linked list kept in ascending tag Position order, and the path from a node up to
 * the root is the set it represents. GetTagSet walks a tag sequence down this tree, reusing
 * matching nodes and creating the missing ones through the abstract CreateAccessTagSet.
 * RemoveSetsFor unlinks subtrees headed by a given tag position and reports each removed set
 * through OnRemoveTagSet. The root, built in the constructor with no parent and a default tag, is
 * the empty set.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal abstract class AccessTagManager<TSet, TTag> where TSet : BaseAccessTagSet<TSet, TTag> where TTag : IAccessTag
    {
        protected TSet root;
     
        public AccessTagManager()
        {
            root = CreateEmptySet();
        }

        protected virtual TSet CreateEmptySet()
        {
            return CreateAccessTagSet(null, default(TTag));
        }

        protected abstract TSet CreateAccessTagSet(TSet parent, TTag accessTag);
    
        /// <summary>
        /// Tags are matched by Position only, one tree level per tag, so the input order decides
        /// the path; an empty sequence yields the root.
        /// </summary>
        public TSet GetTagSet(System.Collections.Generic.IEnumerable<TTag> tags)
        {
            using (var enumerator = tags.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    return EmptySet;

                var parent = root;
              
                while(true)
            	{
                    // E.g. children at positions 2, 4 and 7 with a tag at 5 give prev = 4 and
                    // tagSet = 7; since 7 does not match, a new node goes between 4 and 7.
                    var (prev, tagSet) = GetChildPosition(parent, enumerator.Current.Position);
            		
                    if (!TagMatches(tagSet, enumerator.Current))
            		{
                        return InsertTailAfter(prev, parent, enumerator);
            		}
                    
                    if (!enumerator.MoveNext())
                        return tagSet;
               
                    parent = tagSet;
                }
             }
        }

        public TSet EmptySet
        {
            get
            {
                return root;
            }
        }

        protected static TSet GetInsertChildPosition(TSet parent, int position)
        {
            var (prev, tagSet) = GetChildPosition(parent, position);
			
            return prev;
        }

        protected static (TSet prevTagSet, TSet tagSet) GetChildPosition(TSet parent, int position)
        {
            TSet prev = null;
			var tagSet = parent.FirstChild;
			
            while (tagSet != null && tagSet.Tag.Position < position)
			{
				prev = tagSet;
                tagSet = tagSet.Next;
			}

			return (prev, tagSet);
        }

        protected static bool TagMatches(TSet tagSet, TTag accessTag)
        {
            return tagSet != null && tagSet.Tag.Position == accessTag.Position;
        }
        
        /// <summary>
        /// Links the first new node into the sorted sibling list, then hangs each remaining tag
        /// below the previous one as a single-child chain and returns the deepest node; the parent
        /// of chained nodes comes only from the argument passed to CreateAccessTagSet.
        /// </summary>
        protected virtual TSet InsertTailAfter(TSet prev, TSet parent, System.Collections.Generic.IEnumerator<TTag> e)
        {
            var tagSet = CreateAccessTagSet(parent, e.Current);
            InsertAfter(prev, parent, tagSet);

            while (e.MoveNext())
            {
                parent = tagSet;
                tagSet = CreateAccessTagSet(tagSet, e.Current);
                parent.FirstChild = tagSet;
            }

            return tagSet;
        }

        protected static void InsertAfter(TSet prev, TSet parent, TSet tagSet)
        {
            if (prev != null)
            {
                tagSet.Next = prev.Next;
                prev.Next = tagSet;
            }
            else
            {
                tagSet.Next = parent.FirstChild;
                parent.FirstChild = tagSet;
            }

            tagSet.Parent = parent;
        }

        protected virtual void OnRemoveTagSet(TSet tagSet)
        {
        }

        /// <summary>
        /// Scans each sibling list only up to the tag's position and pushes the children of
        /// lower-positioned sets onto a stack. A set at exactly that position is unlinked with its
        /// whole subtree, and OnRemoveTagSet runs for every set in it. The list is then left,
        /// because later siblings have larger positions. E.g. siblings 1, 3, 5 with tag 3: the
        /// children of 1 are pushed, 3 is cut out so 1 links to 5, and scanning resumes from the
        /// stack.
        /// </summary>
        internal void RemoveSetsFor(TTag tag)
        {
            var stack = new DequeBuffer<TSet>();

            var tagSet = root.FirstChild;
            TSet prev = null;
            while(true)
            {
                if (tagSet != null)
                {
                    if (tagSet.Tag.Position == tag.Position)
                    {
                        if (prev == null)
                        {
                            tagSet.Parent.FirstChild = tagSet.Next;
                        }
                        else
                        {
                            prev.Next = tagSet.Next;
                        }

                        foreach (var set in tagSet.EnumerateTree())
                            OnRemoveTagSet(set);
                    }
                    else if (tagSet.Tag.Position < tag.Position)
                    {
                        if (tagSet.FirstChild != null)
                			stack.Add(tagSet.FirstChild);
                        prev = tagSet;
                        tagSet = tagSet.Next;
                        continue;
                    }
                }

                if (stack.Count == 0)
                    break;

                tagSet = stack.RemoveFromBack();
                // prev is reset because the popped node heads a new sibling list, so an unlink
                // there must go through Parent.FirstChild.
                prev = null;
            }
        
        }

    }
}
