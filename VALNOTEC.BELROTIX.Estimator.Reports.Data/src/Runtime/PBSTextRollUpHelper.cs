/*
 * Creates a text builder for every breakdown item reachable from the roots (items with no parent)
 * and links each one to its parent's builder. It then runs BuildText on each root, so every tree's
 * text is rolled up. The walk is depth-first and iterative, using a stack of enumerators over each
 * item's children instead of recursion.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class PBSTextRollUpHelper
	{
		public PBSTextRollUpHelper()
		{
		}

		public Dictionary<ProposalBreakdownStructure, PBSTextBuilder> RollUp(
			Dictionary<Guid, ProposalBreakdownStructure> pbsList,
			IComparer<string> pbsNameComparer,
			ILookup<ProposalBreakdownStructure, Task> pbsTasks = null,
			IComparer<string> taskNameComparer = null)
		{
			Dictionary<ProposalBreakdownStructure, PBSTextBuilder> result = new Dictionary<ProposalBreakdownStructure, PBSTextBuilder>(PBSComparer.Instance);
			{
				Stack<IEnumerator<ProposalBreakdownStructure>> parentStack = new Stack<IEnumerator<ProposalBreakdownStructure>>();
				// This is a lazy query; it is enumerated again at the end to build each root.
				IEnumerable<ProposalBreakdownStructure> data = pbsList.Values.Where(m => m.ParentId == null);
				IEnumerator<ProposalBreakdownStructure> source = data.GetEnumerator();
				try
				{
					while (source != null)
					{
						if (source.MoveNext())
						{
							ProposalBreakdownStructure child = source.Current;
							PBSTextBuilder item;
							if (!result.TryGetValue(child, out item))
							{
								item = new PBSTextBuilder(child);
								if(pbsTasks!=null)
								{
									// An ILookup returns an empty sequence for a key with no
									// entries. So an item without tasks gets empty own text, not
									// the item's own SOW and BOE.
									item.AddTasks(pbsTasks[child]);
								}
								result.Add(child, item);
							}
							if (child.ParentId.HasValue)
							{
								var parent = pbsList[child.ParentId.Value];
								PBSTextBuilder parentItem;
								// A parent gets its builder before its children are visited, so
								// this lookup finds it.
								if (result.TryGetValue(parent, out parentItem))
								{
									parentItem.AddChild(item);
								}
							}
							// The current enumerator is pushed so the walk resumes with the next
							// sibling after this item's children are done.
							parentStack.Push(source);
							var parentId = source.Current.Id;
							source = pbsList.Values.Where(m => m.ParentId == parentId).GetEnumerator();
						}
						else
						{
							source.Dispose();
							source = parentStack.Count != 0 ? parentStack.Pop() : null;
						}
					}
				}
				finally
				{
					// Disposes any enumerators still open if the walk throws.
					if (source != null)
					{
						source.Dispose();
					}
					while (parentStack.Count != 0)
					{
						parentStack.Pop().Dispose();
					}
				}
				foreach (var pbs in data)
				{
					result[pbs].BuildText(pbsNameComparer, taskNameComparer);
				}
			}
			return result;
		}
	}
}
