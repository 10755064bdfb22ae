/*
 * Builds rolled-up SOW and BOE text for one breakdown item and its subtree. A node's own text
 * comes from its tasks sorted by name, or from the item itself when no task list was given.
 * BuildText appends each child's built text after the node's own text, taking children in name
 * order and recursing into each one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
	public class PBSTextBuilder
	{
		private TextInfo textInfo;
		private IEnumerable<Task> tasks;
		/// <summary>
		/// Children are keyed by breakdown Id, so adding a second child with the same Id throws.
		/// </summary>
		private Dictionary<ProposalBreakdownStructure, PBSTextBuilder> children = new Dictionary<ProposalBreakdownStructure, PBSTextBuilder>(PBSComparer.Instance);

		public PBSTextBuilder(ProposalBreakdownStructure pbs)
		{
			this.PBS = pbs;
		}

		public ProposalBreakdownStructure PBS{ get; }

		public string SOW{ get; set; }

		public string BOE{ get; set; }

		public	void AddChild(PBSTextBuilder item)
		{
			this.children.Add(item.PBS, item);
		}

		public void AddTasks(IEnumerable<Task> tasks)
		{
			this.tasks = tasks;
		}

		public void BuildText(IComparer<string> comparer, IComparer<string> taskComparer)
		{
			// The node's own text is computed once and cached. A different taskComparer on a later
			// call, or tasks added after the first build, have no effect on it.
			TextInfo textInfo = this.GetTextInfo(taskComparer);
			StringBuilder sowBuilder = new StringBuilder(textInfo.SOW);
			StringBuilder boeBuilder = new StringBuilder(textInfo.BOE);
			foreach (PBSTextBuilder child in children.Values.OrderBy(p => p.PBS.Name, comparer))
			{
				child.BuildText(comparer, taskComparer);
				sowBuilder.Append(child.SOW);
				boeBuilder.Append(child.BOE);
			}
			this.SOW = sowBuilder.ToString();
			this.BOE = boeBuilder.ToString();
		}

		private TextInfo GetTextInfo(IComparer<string> taskComparer)
		{
			if (this.textInfo == null)
			{
				this.textInfo = new TextInfo();
				if (this.tasks == null)
				{
					this.textInfo.SOW = this.PBS.SOW;
					this.textInfo.BOE = this.PBS.BOE;
				}
				else
				{
					StringBuilder sowBuilder = new StringBuilder();
					StringBuilder boeBuilder = new StringBuilder();
					// Null tasks sort under a null name and add no text.
					foreach (var task in this.tasks.OrderBy(t => t?.Name, taskComparer))
					{
						if (task != null)
						{
							sowBuilder.Append(task.SOW);
							boeBuilder.Append(task.BOE);
						}
					}
					this.textInfo.SOW = sowBuilder.ToString();
					this.textInfo.BOE = boeBuilder.ToString();
				}
			}
			return this.textInfo;
		}

		class TextInfo
		{
			public string SOW;
			public string BOE;
		}
	}
}
