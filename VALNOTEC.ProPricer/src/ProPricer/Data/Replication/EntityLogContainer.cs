/*
 * Collects per-item replication outcomes grouped by parent object and later writes them as a log
 * section. An entry is either an omission with no item, or an item with a DuplicateOption derived
 * from the duplicate flags. The parent comes from the owner when it implements
 * IEntityLogParentProvider, otherwise from the item's Parent. WriteSubItems writes the entries for
 * one parent and calls the owner's WriteSubItemLog right after each item's line. Cleanup empties
 * the map.
 */
using System;
using System.Resources;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Data.Replication
{
	internal class EntityLogContainer
	{
		/// <summary>
		/// Keyed by parent object; each value holds every entry recorded for that parent.
		/// </summary>
		private MapBuffer<Object, DequeBuffer<LogEntry>> entryByParent;

		private IEntityLogParentProvider parentProvider;


		public EntityLogContainer(IEntityLogService owner, String itemDescription)
		{
			this.Owner = owner;
			this.ItemDescription = itemDescription;
			this.entryByParent = new MapBuffer<Object, DequeBuffer<LogEntry>>(0);
			// Null when the owner does not implement IEntityLogParentProvider, in which case Add
			// falls back to item.Parent.
			this.parentProvider = owner as IEntityLogParentProvider;
		}


		public IEntityLogService Owner { get; private set; }


		public String ItemDescription { get; private set; }


		private LogWriter Log
		{
			get { return this.Owner.Log; }
		}


		private void Add(Object parent, LogEntry entry)
		{
			Int32 index = this.entryByParent.IndexOfKey(parent);

			if (index < 0)
			{
				// The first entry for a parent creates its buffer already holding that entry.
				this.entryByParent.Add(parent, new DequeBuffer<LogEntry>(new[] { entry }, true));
			}
			else
			{
				DequeBuffer<LogEntry> entryBuffer = this.entryByParent.GetAt(index).Value;
				entryBuffer.Add(entry);
				// The buffer is stored back with SetValueAt, so the map holds it as it stands
				// after the Add.
				this.entryByParent.SetValueAt(index, entryBuffer);
			}
		}


		public void AddOmit(Object parent, String sourceIdentification)
		{
			// An omission is an entry whose Item is null; WriteSubItems tells omissions apart by
			// that null.
			this.Add(parent, new LogEntry { OldItemIdentification = sourceIdentification });
		}


		public void Add(BusinessEntity item, String itemIdentification, Boolean skip, Boolean overwrite, Boolean alternative, Boolean withNewName, Boolean promptForNewName, String oldItemIdentification)
		{
			// Flags are tested in the order skip, overwrite, new name, so the earlier one wins.
			// For example, overwrite=true and withNewName=true gives Overwrite. With no flag set
			// the option is Undefined, which Write logs as a successful migration.
			DuplicateOption option = (skip) ? DuplicateOption.Skip : (overwrite) ? DuplicateOption.Overwrite : (withNewName) ? DuplicateOption.AddWithNewName : DuplicateOption.Undefined;
			Object parent = (this.parentProvider != null) ? this.parentProvider.GetParent(item) : item.Parent;

			this.Add(parent, new LogEntry(item, option, alternative, promptForNewName, itemIdentification, oldItemIdentification));
		}


		public void Add(BusinessEntity target, DuplicateAction action, String targetIdentification, String sourceIdentification)
		{
			// promptForNewName is fed from IsNewUserName, which is true only for
			// DuplicateAction.AddWithNewName, so AutoAddWidthNewName entries get the "not
			// equivalent" message in Write.
			this.Add(target, targetIdentification, action.IsSkip(), action.IsOverwrite(), action.IsAlternative(), action.IsNewName(), action.IsNewUserName(), sourceIdentification);
		}


		public void WriteSubItems(Object parent)
		{
			// When this parent has no entries, nothing is written, not even the section header.
			if (this.entryByParent.Count == 0 || !this.entryByParent.TryGetValue(parent, out DequeBuffer<LogEntry> entryBuffer))
				return;

			// Raises the indent level for these entries and for anything the owner writes in
			// WriteSubItemLog until EndSection.
			this.Log.BeginSection(this.ItemDescription);

			foreach (LogEntry entry in entryBuffer)
			{
				if (entry.Item == null)
				{
					this.WriteOmit(entry.OldItemIdentification);
				}
				else
				{
					this.Write(entry);
					this.Owner.WriteSubItemLog(entry.Item);
				}
			}

			this.Log.EndSection();
		}


		private void WriteOmit(String sourceIdentification)
		{
			this.Log.WriteLine(ReplicationLogMessage.ItemOmitted, this.ItemDescription, sourceIdentification);
		}


		private void Write(LogEntry entry)
		{
			String itemName = entry.Item.ComponentDescription;

			if (entry.Option == DuplicateOption.Skip)
			{
				if (entry.Alternative)
					this.Log.WriteLine(ReplicationLogMessage.AlternativeItemSkipped, itemName, entry.OldItemIdentification, entry.ItemIdentification);
				else
					this.Log.WriteLine(ReplicationLogMessage.ItemSkipped, itemName, entry.ItemIdentification);
			}
			else if (entry.Option == DuplicateOption.Overwrite)
			{
				if (entry.Alternative)
					this.Log.WriteLine(ReplicationLogMessage.AlternativeItemOverwritten, itemName, entry.OldItemIdentification, entry.ItemIdentification);
				else
					this.Log.WriteLine(ReplicationLogMessage.ItemOverwritten, itemName, entry.ItemIdentification);
			}
			else if (entry.Option == DuplicateOption.AddWithNewName)
			{
				TextEntry textEntry = (entry.PromptForNewName) ? ReplicationLogMessage.ItemAddedWithNewName : ReplicationLogMessage.ItemAddedWithNewNameBecauseNotEquivalent;

				this.Log.WriteLine(textEntry, itemName, entry.OldItemIdentification, entry.ItemIdentification);
			}
			else
			{
				// Reached for the Undefined option, meaning none of the duplicate flags was set.
				this.Log.WriteLine(ReplicationLogMessage.ItemMigratedSuccessfully, itemName, entry.ItemIdentification);
			}
		}


		public void Cleanup()
		{
			// Drops every stored entry, including any not yet written.
			this.entryByParent.TrimToZero();
		}


		/// <summary>
		/// Item is null only for entries made by AddOmit, which fill in just OldItemIdentification.
		/// </summary>
		private struct LogEntry
		{
			public BusinessEntity Item;

			public DuplicateOption Option;

			public Boolean Alternative;

			public Boolean PromptForNewName;

			public String ItemIdentification;

			public String OldItemIdentification;


			public LogEntry(BusinessEntity item, DuplicateOption option, Boolean alternative, Boolean promptForNewName, String itemIdentification, String oldItemIdentification)
			{
				this.Item = item;
				this.Option = option;
				this.Alternative = alternative;
				this.PromptForNewName = promptForNewName;
				this.ItemIdentification = itemIdentification;
				this.OldItemIdentification = oldItemIdentification;
			}
		}
	}
}
