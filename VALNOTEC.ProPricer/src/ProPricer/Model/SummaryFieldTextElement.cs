/*
 * Holds the text that belongs to one summary field value (a task, a title or another value) inside
 * its parent collection, plus the value's attachments and the tasks linked to it. The element is
 * either new (no id, not registered with the manager) or existing (registered), and committed
 * content decides which: an edit gives a new element an id, and the commit either registers it or
 * turns an emptied element back into a new one. Saving pushes a create, update or delete command
 * from the same content and state test. The nested task collection writes this element into each
 * linked task's per-category slot and caches the combined period of those tasks. The undo command
 * puts back the id, state and buffer captured when the edit began.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model
{
	using BMObject = BusinessEntity<SummaryFieldTextInfo, SummaryFieldTextElementCollection, SummaryFieldTextElement, SummaryFieldTextElementData, SummaryFieldTextElementDataBuffer, BOEditContext<SummaryFieldTextElementDataBuffer>>.BMObject;

	[BMCollectionIsAutoLoadable(true)]
	[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Master2)]
	[BODescriptorType(typeof(Descriptor))]
	public sealed partial class SummaryFieldTextElement : BMObject, INotifyChanged, ICoreAttachmentContainer, ICopyProcessor<SummaryFieldTextElement, CopyOptions>, ICopyable<SummaryFieldTextElement>, ILibraryReferenceContainer
	{
		/// <summary>
		/// Handle into the parent collection's index keyed by summary field value; UpdateIndexes
		/// refreshes the entry.
		/// </summary>
		internal BOKeyIndex<ISummaryFieldValue, SummaryFieldTextElement>.Handle valueIndexHandle;

		internal new SummaryFieldTextElementManager EntityManager => parentCollection.Manager;

		private SummaryFieldTextElement() { }

		/// <summary>
		/// Builds a fresh element for a value, with all data parts marked present and state New and
		/// Persistent; the task collection is created after the value is set because its
		/// constructor reads the value to link a task.
		/// </summary>
		internal void Initialize(ISummaryFieldValue value)
		{
			BeginInitialize();

			dataBuffer.DataFlags = DataFlags.All;
			dataBuffer.Value = value;
			associatedTasks = new AssociatedTaskCollection(this);

			SetStateFlags(StateFlags.New | StateFlags.Persistent, true);
			EndInitialize();
		}

		/// <summary>
		/// The stored id is assigned before SwitchToExisting so the manager registers the element
		/// under it; the data flags are reset to none before LoadContent fills the buffer.
		/// </summary>
		internal void Load(DataRecord<SummaryFieldTextElementData> content)
		{
			id = content.Id;

			SwitchToExisting();

			dataBuffer.DataFlags = CoreDataFlags.None;
			LoadContent(content.Data);
			ContentChanged();
		}

		protected override void OnDispose()
		{
			CoreComponent.Dispose(ref associatedTasks);
			base.OnDispose();
		}

		/// <summary>
		/// The parent collection's value index is refreshed too, so lookups by value follow
		/// ValueInternal; UpdateValue relies on this.
		/// </summary>
		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();
			parentCollection.valueIndex.Update(this);
		}

		/// <summary>
		/// Elements are not deleted directly; emptying the content and saving pushes the delete
		/// instead (see OnSave).
		/// </summary>
		protected override bool IsDeletableCore()
		{
			return false;
		}

		/// <summary>
		/// Visibility follows the component that is the element's value.
		/// </summary>
		internal override bool IsViewable()
		{
			return ((IBusinessObject)ValueInternal).Component.IsVisible();
		}

		#region Content Support

		protected override void UpdateContent(SummaryFieldTextElementData source)
		{
			dataBuffer.UpdateContent(source);
		}

		protected override void PushContent(SummaryFieldTextElementData target)
		{
			dataBuffer.PushContent(target);
		}

		internal override void UnloadContent()
		{
			dataBuffer.UnloadContent();
		}

		/// <summary>
		/// A new element counts as modified in every data part exactly when it has content; an
		/// existing one compares master data, text data (Master1) and attachments (Master2) with
		/// the original buffer, each on its own.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			if (IsNew())
			{
				editContext.SetModificationFlags(DataFlags.All, dataBuffer.HasContent);
			}
			else
			{
				editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.MasterDataEquals(editContext.OriginalDataBuffer));
				editContext.SetModificationFlags(CoreDataFlags.Master1, !dataBuffer.TextDataEquals(editContext.OriginalDataBuffer));
				editContext.SetModificationFlags(CoreDataFlags.Master2, !AttachmentCollectionBuffer.DataEquals(dataBuffer.Attachments, editContext.OriginalDataBuffer.Attachments));
			}
		}

		#endregion

		#region State Flags

		internal bool IsNew()
		{
			return (state & StateFlags.New) != 0;
		}

		#endregion

		#region Edit Support

		protected override void OnInitializeNew()
		{ }

		/// <summary>
		/// A new element only gets an id once an edit starts; a cancelled edit, or one committed
		/// without content, gives it back to Null in DisposeEditContext.
		/// </summary>
		protected override void InitializeEditContext()
		{
			base.InitializeEditContext();
			if (IsNew())
			{
				id = EntityId.NewId();
			}
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so the first branch covers a cancel, or a commit that
		/// leaves a new element empty; both only return a new element's id to Null. Otherwise a
		/// committed new element is registered, and an existing one committed without content
		/// becomes new again, e.g. text cleared through Clear and committed.
		/// </summary>
		protected override void DisposeEditContext(BOEditOperationResult editResult)
		{
			base.DisposeEditContext(editResult);
			if (editResult != BOEditOperationResult.Commit || !dataBuffer.HasContent && IsNew())
			{
				if (IsNew())
				{
					id = EntityId.Null;
				}
			}
			else
			{
				if (IsNew())
				{
					SwitchToExisting();
				}
				else if (!dataBuffer.HasContent)
				{
					SwitchToNew();
				}
			}
		}

		/// <summary>
		/// The command snapshots the id, the new state and the original buffer as they are now.
		/// </summary>
		internal override BOUndoCommand GetUndoEditCommand()
		{
			return new UndoEditCommand(this);
		}

		private void OnUndoEdit()
		{
			ContentChanged();
		}

		/// <summary>
		/// When the value is a task with an open edit, this element's edit uses the task's edit
		/// context as its transaction parent.
		/// </summary>
		protected override BOEditContext GetParentTransactionContext()
		{
			return ValueInternal is Task t && t.EditContext != null ? t.EditContext : base.GetParentTransactionContext();
		}

		/// <summary>
		/// Content is tested first: an empty element deletes its record whatever its state;
		/// otherwise a new element is created and an existing one updated.
		/// </summary>
		protected override void OnSave(Transaction transaction)
		{
			if (!dataBuffer.HasContent)
			{
				PushDeleteCommand(transaction);
			}
			else if (IsNew())
			{
				PushCreateCommand(transaction);
			}
			else
			{
				PushUpdateCommand(transaction);
			}
		}

		/// <summary>
		/// The create command carries the parent's id so the record is stored under it.
		/// </summary>
		internal override Modification GetCreateCommand(SummaryFieldTextElementData data)
		{
			return new Modification.SummaryFieldTextElementCreate(id, data, Parent.Id);
		}

		internal override Modification GetUpdateCommand(SummaryFieldTextElementData data)
		{
			return new Modification.SummaryFieldTextElementUpdate(id, data);
		}

		/// <summary>
		/// A delete made elsewhere turns this element back into an empty new one and notifies
		/// listeners.
		/// </summary>
		internal override void ApplyExternalDelete()
		{
			SwitchToNew();
			ContentChanged();
		}

		/// <summary>
		/// Unregisters from the manager, marks the element new, drops the id and clears the buffer
		/// with all data parts marked present, so a later edit starts from empty; an element
		/// already new is left as it is.
		/// </summary>
		private void SwitchToNew()
		{
			if (IsNew())
			{
				return;
			}

			EntityManager.RemoveItem(this);

			SetStateFlags(StateFlags.New, true);
			id = EntityId.Null;
			dataBuffer.ClearContent();
			dataBuffer.DataFlags = DataFlags.All;
		}

		/// <summary>
		/// Clears New and registers with the manager under the current id, so callers set the id
		/// first; an element already existing is left as it is.
		/// </summary>
		private void SwitchToExisting()
		{
			if (!IsNew())
			{
				return;
			}

			SetStateFlags(StateFlags.New, false);
			EntityManager.AddItem(this);
		}

		/// <summary>
		/// A new element has only the Null id, so its lock key adds the id of its value and keys
		/// differ from value to value.
		/// </summary>
		protected override LockKey GetLockKey()
		{
			return !IsNew()
				? base.GetLockKey()
				: LockKey.Create<SummaryFieldTextElement>((Guid)EntityId.Null, (Guid)((IIdProvider<EntityId>)dataBuffer.Value).Id);
		}

		#endregion

		#region Changed Event

		public event EventHandler Changed;

		/// <summary>
		/// Subscribers to Changed are notified after the base notification.
		/// </summary>
		protected override void OnChanged()
		{
			base.OnChanged();
			Changed?.SafeInvoke(this);
		}

		#endregion

		#region Security Support

		protected override string GetComponentDescription()
		{
			return EnumTextProvider.GetText(Type);
		}

		/// <summary>
		/// Permissions come from the security target of this element's text category.
		/// </summary>
		protected override PermissionSet GetPermissionsCore()
		{
			var target = Type.GetSecurityTarget();
			return SecurityManager.GetPermissions(target, GetSecurityContext());
		}

		/// <summary>
		/// When the value is a task, the task's modify-content permission is also demanded, for the
		/// given target or for this element when none is given, before the base check.
		/// </summary>
		protected override void DemandModifyParentContentPermission(CoreComponent target)
		{
			if (ValueInternal is Task task)
			{
				task.DemandModifyContentPermission(target ?? this);
			}
			base.DemandModifyParentContentPermission(target);
		}

		#endregion

		#region Validation Support

		protected override BOValidationRule[] GetValidationRules()
		{
			return Array.Empty<BOValidationRule>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Type comes from the parent and Field from the parent collection; the copy and template
		/// checks compare against these.
		/// </summary>
		public TaskTextCategory Type => Parent.Type;

		public SummaryFieldDefinition Field => parentCollection.Field;

		/// <summary>
		/// Value reads inside an accessible scope, while ValueInternal reads the buffer directly
		/// for internal callers.
		/// </summary>
		public ISummaryFieldValue Value
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return dataBuffer.Value;
				}
			}
		}

		internal ISummaryFieldValue ValueInternal => dataBuffer.Value;

		/// <summary>
		/// The index is keyed by value, so every value change must re-index.
		/// </summary>
		internal void UpdateValue(ISummaryFieldValue value)
		{
			dataBuffer.Value = value;
			UpdateIndexes();
		}

		public bool HasContent
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return dataBuffer.HasContent;
				}
			}
		}

		/// <summary>
		/// Text and Template go through shared property descriptors that require the Master1 data
		/// part; the template descriptor also checks the template's category.
		/// </summary>
		public string Text { get => Properties.TextProperty.GetDescriptor().GetValue(this); set => Properties.TextProperty.GetDescriptor().SetValue(this, value); }

		public ITextTemplate Template { get => Properties.TemplateProperty.GetDescriptor().GetValue(this); set => Properties.TemplateProperty.GetDescriptor().SetValue(this, value); }

		/// <summary>
		/// Needs an edit in progress; committing the cleared buffer makes an existing element new
		/// again in DisposeEditContext.
		/// </summary>
		public void Clear()
		{
			using (this.OpenSynchronizationScope())
			{
				EnsureIsEditing();
				dataBuffer.ClearContent();
				ContentChanged();
			}
		}

		#endregion

		#region Attachments Support

		/// <summary>
		/// Created lazily by the Attachments getter under the synchronization scope.
		/// </summary>
		AttachmentCollection attachments;

		public AttachmentCollection Attachments
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					return attachments ?? (attachments = new AttachmentCollection(this));
				}
			}
		}

		/// <summary>
		/// The attachment container reads and writes the buffer's attachments, which
		/// UpdateModificationFlags compares as the Master2 part.
		/// </summary>
		AttachmentCollectionBuffer ICoreAttachmentContainer.DataBuffer
		{
			get => dataBuffer.Attachments;
			set => dataBuffer.Attachments = value;
		}

		LobCategory ICoreAttachmentContainer.LobCategory => LobCategory.SummaryFieldText;

		#endregion

		#region Associated Tasks Support

		internal AssociatedTaskCollection associatedTasks;

		public AssociatedTaskCollection AssociatedTasks
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return associatedTasks;
				}
			}
		}

		/// <summary>
		/// The task collection is reached through ?. before the base notification runs.
		/// </summary>
		internal override void OnVisibleStateChanged()
		{
			if (ValueInternal is Task task)
			{
				associatedTasks?.OnItemVisibleStateChanged(task);
			}
			base.OnVisibleStateChanged();
		}

		/// <summary>
		/// For a task value the task collection recomputes its period and raises ItemChanged, then
		/// listeners of this element are notified.
		/// </summary>
		internal void OnValueChanged()
		{
			if (ValueInternal is Task task)
			{
				associatedTasks?.OnItemChanged(task);
			}
			ContentChanged();
		}

		#endregion

		#region ProPricer.Model.Core.ICopyProcessor<SummaryFieldTextElement,CopyOptions> Members

		public void CopyTo(SummaryFieldTextElement target)
		{
			CopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(SummaryFieldTextElement target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing unless options.Content is set; the target must pass the copy operation's
		/// context check, share the text category and have no Field, or InvalidOperationException
		/// is thrown. Content is exported, its attachments prepared as copies, then imported with
		/// no data flags.
		/// </summary>
		void ICopyProcessor<SummaryFieldTextElement, CopyOptions>.CopyTo(SummaryFieldTextElement target, CopyOptions options)
		{
			if (!options.Content)
			{
				return;
			}

			target.editContext.GetService<TaskCopyOperation>().EnsureCorrectContext(this, target);
			if (Type != target.Type || target.Field != null)
			{
				throw new InvalidOperationException();
			}

			var data = ExportContent();
			data.Attachments.InitializeCopy();
			target.ImportContent(data, CoreDataFlags.None);
		}

		#endregion

		#region ILibraryReferenceContainer Implementation

		/// <summary>
		/// A Title value is resolved; with a template text type the Master1 part is loaded first
		/// because the template lives in the text data.
		/// </summary>
		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			if (dataBuffer.Value is Title title)
			{
				resolver.Resolve(title);
			}

			if (dataBuffer.Type == TaskTextType.Template)
			{
				EnsureDataIsAvailable(CoreDataFlags.Master1);
				resolver.Resolve(dataBuffer.Template);
			}
		}

		#endregion

		#region Nested Types

		/// <summary>
		/// Master holds base data, Master1 the text and template, Master2 the attachments; All
		/// covers all three.
		/// </summary>
		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Data = CoreDataFlags.Master1;
			internal const CoreDataFlags Attachments = CoreDataFlags.Master2;
			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Master1 | CoreDataFlags.Master2;
		}

		/// <summary>
		/// Maps the Text and TextTemplate property ids to the shared descriptors and leaves the
		/// rest to the base.
		/// </summary>
		internal sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == (BOPropertyId)PropertyIds.Text)
				{
					return Properties.TextProperty.GetDescriptor();
				}
				if (propertyId == (BOPropertyId)PropertyIds.TextTemplate)
				{
					return Properties.TemplateProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		private sealed class UndoEditCommand : BOUndoCommand
		{
			EntityId targetId;
			bool targetIsNew;
			SummaryFieldTextElementDataBuffer targetData;

			internal UndoEditCommand(SummaryFieldTextElement target)
				: base(target)
			{
				targetId = target.id;
				targetIsNew = target.IsNew();
				targetData = target.editContext.OriginalDataBuffer;
			}

			internal SummaryFieldTextElement Target => (SummaryFieldTextElement)target;

			/// <summary>
			/// If the element is already disposed, only the snapshot buffer is released.
			/// </summary>
			protected override void OnExecute()
			{
				var element = Target;
				if (element.IsDisposed())
				{
					targetData?.Dispose();
					return;
				}

				// The buffer is restored before the state switch; SwitchToNew clears content only
				// when the element is not already new. A new element kept no original buffer.
				if (targetData != null)
				{
					element.RestoreDataBuffer(targetData);
				}
				// An element that was existing gets its old id back before SwitchToExisting
				// registers it again.
				if (targetIsNew)
				{
					element.SwitchToNew();
				}
				else
				{
					element.id = targetId;
					element.SwitchToExisting();
				}
				element.OnUndoEdit();
			}

			/// <summary>
			/// OnDispose releases the snapshot buffer; OnRelease drops the reference without
			/// disposing, so a later dispose leaves that buffer alone.
			/// </summary>
			protected override void OnDispose()
			{
				targetData?.Dispose();
			}

			protected override void OnRelease()
			{
				targetData = null;
				base.OnRelease();
			}
		}

		public abstract class Properties : BusinessObject.Properties
		{
			private Properties() { }

			public sealed class TemplateProperty : BOReferencePropertyDescriptor<SummaryFieldTextElement, ITextTemplate>
			{
				static readonly TemplateProperty sharedDescriptor = new TemplateProperty();

				public static TemplateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private TemplateProperty()
					: base(PropertyIds.TextTemplate)
				{ }

				protected override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

				protected override BOPropertyValue<ITextTemplate> CoreGetValue(SummaryFieldTextElement component)
				{
					return BOPropertyValue.ToPropertyValue<ITextTemplate>(component.dataBuffer.Template);
				}

				protected override void CoreSetValue(SummaryFieldTextElement component, BOPropertyValue<ITextTemplate> value)
				{
					component.dataBuffer.Template = value.Value;
				}

				/// <summary>
				/// A template must be null or of the element's text category, otherwise
				/// InvalidOperationException is thrown.
				/// </summary>
				protected override void EnsureValidValue(SummaryFieldTextElement component, BOPropertyValue<ITextTemplate> value)
				{
					base.EnsureValidValue(component, value);
					var template = value.Value;
					if (template != null && template.Type != component.Type)
					{
						throw new InvalidOperationException();
					}
				}
			}

			public sealed class TextProperty : BORichTextPropertyDescriptor<SummaryFieldTextElement>
			{
				static readonly TextProperty sharedDescriptor = new TextProperty();

				public static TextProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private TextProperty()
					: base(PropertyIds.Text)
				{ }

				protected override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

				/// <summary>
				/// The getter returns ActualText while the setter writes Text; these are separate
				/// buffer members.
				/// </summary>
				protected override BOPropertyValue<string> CoreGetValue(SummaryFieldTextElement component)
				{
					return (BOPropertyValue<string>)component.dataBuffer.ActualText;
				}

				protected override void CoreSetValue(SummaryFieldTextElement component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Text = value.Value;
				}
			}
		}

		public sealed partial class AssociatedTaskCollection : CoreCollection<Task>
		{
			/// <summary>
			/// Cached combined period of the linked tasks, or the value task's own period; items
			/// holds the linked tasks only when the value is not a task.
			/// </summary>
			TimePeriod period;
			SetBuffer<Task> items = new SetBuffer<Task>(0);

			/// <summary>
			/// A task value is the only member and gets its back-reference set here; the period is
			/// computed without notifying the parent.
			/// </summary>
			internal AssociatedTaskCollection(SummaryFieldTextElement parent)
			{
				Parent = parent;
				if (Value is Task task)
				{
					SetItemAssociation(task);
				}
				UpdatePeriod(false);
				SetStateFlags(StateFlags.Initialized, true);
			}

			/// <summary>
			/// Every back-reference this collection set is cleared, so no task keeps pointing to a
			/// disposed element.
			/// </summary>
			protected override void OnDispose()
			{
				if (Value is Task task)
				{
					ClearItemAssociation(task);
				}
				else
				{
					foreach (var item in items)
					{
						ClearItemAssociation(item);
					}
					items.TrimToZero();
				}
				base.OnDispose();
			}

			public SummaryFieldTextElement Parent { get; }

			protected override CoreObject GetParentObject()
			{
				return Parent;
			}

			private ISummaryFieldValue Value => Parent.ValueInternal;

			/// <summary>
			/// Counts visible tasks only, so a task value gives 0 or 1.
			/// </summary>
			internal override int CoreCount
			{
				get
				{
					if (Value is Task task)
					{
						return task.IsVisible() ? 1 : 0;
					}

					int count = 0;
					foreach (var item in items)
					{
						if (item.IsVisible())
						{
							count++;
						}
					}
					return count;
				}
			}

			/// <summary>
			/// The accessible scope is left before each yield and entered again after, so caller
			/// code runs outside it; tasks are skipped unless unrestricted or user-accessible, and
			/// unless hidden ones are wanted or the task is not hidden.
			/// </summary>
			public override IEnumerable<Task> Items(bool unrestricted = false, bool includeHidden = false)
			{
				var scope = OpenAccessibleScope();
				try
				{
					if (Value is Task task)
					{
						if ((unrestricted || task.IsUserAccessible()) && (includeHidden || !task.IsHidden()))
						{
							scope.Exit();
							yield return task;
						}
					}
					else
					{
						foreach (var item in items)
						{
							if (!(unrestricted || item.IsUserAccessible()) || !(includeHidden || !item.IsHidden()))
							{
								continue;
							}
							scope.Exit();
							yield return item;
							scope.Enter();
						}
					}
				}
				finally
				{
					scope.Exit();
				}
			}

			public bool Contains(Task item)
			{
				if (item == null)
				{
					return false;
				}
				using (OpenAccessibleScope())
				{
					return Value is Task task ? ReferenceEquals(task, item) : items.Contains(item);
				}
			}

			public TimePeriod Period
			{
				get
				{
					using (OpenAccessibleScope())
					{
						// A cached period without limits yields an empty period in the proposal's
						// unit.
						return period.HasLimits ? period : new TimePeriod(ParentProposal.PeriodUnitInternal, null, null);
					}
				}
			}

			internal void AddItem(Task item)
			{
				items.Add(item);
				SetItemAssociation(item);
				AddItemPeriod(item);
			}

			/// <summary>
			/// The parent is notified only when adding widened the period: cached 1 to 3 plus a
			/// task 2 to 5 becomes 1 to 5 and notifies, while a task 2 to 3 leaves it alone.
			/// </summary>
			internal void OnItemAdded(Task item)
			{
				var oldPeriod = period;
				AddItem(item);
				if (period != oldPeriod)
				{
					Parent.ContentChanged();
				}
				RaiseOnChanged(CoreCollectionChangedEventArgs.ItemAdded(item), false);
			}

			/// <summary>
			/// Removal can shrink the period, so it is rebuilt from the remaining tasks and the
			/// parent notified on change.
			/// </summary>
			internal void OnItemRemoved(Task item)
			{
				items.Remove(item);
				ClearItemAssociation(item);
				UpdatePeriod(true);
				RaiseOnChanged(CoreCollectionChangedEventArgs.ItemRemoved(item), false);
			}

			internal void OnItemChanged(Task item)
			{
				// The parent is notified here only for tasks other than the value; OnValueChanged
				// already notifies for the value itself.
				UpdatePeriod(!ReferenceEquals(item, Value));
				RaiseOnChanged(CoreCollectionChangedEventArgs.ItemChanged(item), false);
			}

			internal void OnItemVisibleStateChanged(Task item)
			{
				RaiseVisibleStateChanged(item, item.IsHidden());
			}

			/// <summary>
			/// Returns a ref to the task's slot for this element's text category, so set and clear
			/// write straight into the task.
			/// </summary>
			private ref SummaryFieldTextElement GetItemAssociation(Task item)
			{
				return ref item.GetAssociatedTextElementRef(Parent.Type);
			}

			private void SetItemAssociation(Task item)
			{
				GetItemAssociation(item) = Parent;
			}

			private void ClearItemAssociation(Task item)
			{
				GetItemAssociation(item) = null;
			}

			/// <summary>
			/// Rebuilds the period from the value task or from every linked task and returns
			/// whether it changed; the parent is notified only on request.
			/// </summary>
			private bool UpdatePeriod(bool notifyParent = false)
			{
				var oldPeriod = period;
				if (Value is Task task)
				{
					period = task.PeriodInternal;
				}
				else
				{
					period = new TimePeriod(ParentProposal.PeriodUnitInternal, null, null);
					foreach (var item in items)
					{
						AddItemPeriod(item);
					}
				}

				if (period == oldPeriod)
				{
					return false;
				}
				if (notifyParent)
				{
					Parent.ContentChanged();
				}
				return true;
			}

			/// <summary>
			/// Widens the cached period to cover the task's period; a cached period without limits
			/// means no task has given one yet, so the task's period is taken as it is.
			/// </summary>
			private void AddItemPeriod(Task item)
			{
				var itemPeriod = item.PeriodInternal;
				period = period.HasLimits ? period.Combine(itemPeriod) : itemPeriod;
			}
		}

		#endregion
	}
}
