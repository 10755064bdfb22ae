/*
 * Exposes the milestone slots of a proposal FWP form as a fixed, read-only list of thin views. A
 * Milestone stores no values itself. Its Name and Proposed properties read and write the parent
 * form through descriptors picked by the slot index. The collection is built once, with its
 * parent. RestoreDefaults clears the milestone array in the parent's data buffer inside the
 * parent's accessible scope, requiring an edit session, and then reports a content change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using PD = VALNOTEC.ProPricer.Model.ProposalFWPFormInfo.Properties;

namespace VALNOTEC.ProPricer.Model
{
	partial class ProposalFWPFormInfo
	{
		public sealed class MilestoneCollection : ICountProvider, IReadOnlyList<Milestone>
		{
			internal MilestoneCollection(ProposalFWPFormInfo parent)
			{
				Parent = parent;
				// The slot count is set by this call, and Count returns items.Length, so the list
				// size never changes after construction.
				ArrayHelper.Initialize(out items, 20);
				for (var i = 0; i < items.Length; i++)
					items[i] = new Milestone(this, index: i);
			}

			public ProposalFWPFormInfo Parent { get; }

			public int Count => items.Length;

			public Milestone this[int index] => items[index];

			public IEnumerator<Milestone> GetEnumerator() => items.AsReadOnlyList().GetEnumerator();
			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

			public void RestoreDefaults()
			{
				using (Parent.OpenAccessibleScope())
				{
					// The buffer may only be changed while the parent is in an edit session, so
					// this check comes before the clear.
					Parent.EnsureIsEditing();

					ArrayHelper.Clear(Parent.dataBuffer.Milestones);
					// This is raised after the clear so that listeners observe the emptied
					// milestones.
					Parent.ContentChanged();
				}
			}

			#region Fields

			private readonly Milestone[] items;

			#endregion Fields
		}

		public sealed class Milestone
		{
			internal Milestone(MilestoneCollection parentCollection, int index)
			{
				ParentCollection = parentCollection;
				Index = index;
			}

			public ProposalFWPFormInfo Parent => ParentCollection.Parent;
			public MilestoneCollection ParentCollection { get; }
			public int Index { get; }

			public string Name
			{
				// Index selects the per-slot descriptor, so milestone k always reads and writes
				// the k-th milestone entry of the parent form.
				get => PD.MilestoneNameProperty.GetDescriptor(Index).GetValue(Parent);
				set => PD.MilestoneNameProperty.GetDescriptor(Index).SetValue(Parent, value);
			}

			public string Proposed
			{
				get => PD.MilestoneProposedProperty.GetDescriptor(Index).GetValue(Parent);
				set => PD.MilestoneProposedProperty.GetDescriptor(Index).SetValue(Parent, value);
			}
		}
	}
}
