/*
 * Flags choosing which travel data an update touches: the comment, resource info, and expense
 * rates chosen per travel expense definition.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;

namespace VALNOTEC.ProPricer.Model.Operations
{
	public sealed class TravelUpdateOptions
	{
		public readonly static TravelUpdateOptions Default = new TravelUpdateOptions();
		public readonly static TravelUpdateOptions All = new TravelUpdateOptions { Comment = true, ResourceInfo = true };

		public bool Comment;
		public bool ResourceInfo;
		public readonly ExpenseOptions ExpenseRate = new ExpenseOptions();

		public bool Any(Proposal context)
		{
			return Comment || ResourceInfo || AnyRate(context);
		}

		public bool AnyRate(Proposal context)
		{
			return ExpenseRate.Any(context);
		}

		public sealed class ExpenseOptions
		{
			/// <summary>
			/// Only excluded definitions are stored, so every definition counts as included until
			/// it is set to false.
			/// </summary>
			private SetBuffer<TravelExpenseDefinition> excludeSet = new SetBuffer<TravelExpenseDefinition>(0);

			/// <summary>
			/// True when nothing is excluded or when the proposal's library has a definition that
			/// is not excluded. Excluding every library definition makes it false.
			/// </summary>
			public bool Any(Proposal context)
			{
				return excludeSet.Count == 0 || context.Library.TravelExpenseDefinitions.items.Any(e => !excludeSet.Contains(e));
			}

			public bool this [TravelExpenseDefinition item] 
			{ 
				get
				{
					return !excludeSet.Contains(item);
				}
				set
				{
					if (value)
						excludeSet.Remove(item);
					else
						excludeSet.Put(item);
				}
			}

			public void Reset()
			{
				excludeSet.Clear();
			}
		}
	}
}
