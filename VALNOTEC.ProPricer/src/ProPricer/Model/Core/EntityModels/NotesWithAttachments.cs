/*
 * Ties a notes-with-attachments entity to a parent object and supplies a manager that creates,
 * initializes and unloads one such entity per parent. The manager keeps each instance in a
 * per-parent slot, reached by reference through GetItemRef. It calls the entity's
 * Initialize(parent), which sets the parent and id. Initialize then loads data from DataManager,
 * or builds an empty DTO when the parent is unsaved.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels {
	abstract class NotesWithAttachmentsManager<TParent, TObject>
		: BOParentContentManager<TParent, TObject, NotesWithAttachmentsData>
		where TParent : class, ICoreObject, IIdProvider
		where TObject : NotesWithAttachments<TParent, TObject> {

		protected sealed override void InitializeItem(TObject target, TParent parent) {
			target.Initialize(parent);
		}

		protected sealed override void InitializeNewContent(TParent parent) {
			// Writing through the ref stores the new instance directly in the parent's slot.
			ref TObject obj = ref GetItemRef(parent);
			obj = DefaultFactory<TObject>.CreateInstance();
			try {
				InitializeItem(obj, parent);
			}
			catch {
				// On failure the slot is cleared so no half-initialized object stays attached to
				// the parent, and throw rethrows the original exception.
				obj = null;
				throw;
			}
		}
		
		protected sealed override void UnloadContent(TParent parent) {
			var obj = GetItemRef(parent);
			if (obj != null)
				obj.UnloadContent();
		}
	}

	public abstract class NotesWithAttachments<TParent, TObject>
		: NotesWithAttachments
		where TParent : class, ICoreObject, IIdProvider
		where TObject : NotesWithAttachments<TParent, TObject> {
		internal NotesWithAttachments() {
		}

		protected TParent parent;

		internal void Initialize(TParent parent) {
			OnPreinitialize(parent);
			if (parent.IsPersistent())
				Initialize(PullContent(CoreDataFlags.Master | CoreDataFlags.Master2));
			else
				Initialize(new NotesWithAttachmentsData {DataFlags = CoreDataFlags.Master | CoreDataFlags.Master1 | CoreDataFlags.Master2});
		}
		/// <summary>
		/// This overload is for callers that already hold the data and skips the fetch.
		/// </summary>
		internal void Initialize(TParent parent, NotesWithAttachmentsData data) {
			OnPreinitialize(parent);
			Initialize(data);
		}
		void OnPreinitialize(TParent parent) {
			this.parent = parent;
			OnPreInitialize();
			id = parent.Id;
		}

		/// <summary>
		/// Gets the parent.
		/// </summary>
		public TParent Parent {
			get { return parent; }
		}

		internal new TParent ParentEntity {
			get { return parent; }
		}

		protected override sealed CoreObject GetParentObject() {
			return parent.Component;
		}

		public static BODescriptor GetDescriptor() {
			return BODescriptor.GetDescriptor<TObject>();
		}

		protected override sealed BODescriptor GetComponentDescriptor() {
			return NotesWithAttachments<TParent, TObject>.GetDescriptor();
		}

		protected sealed override NotesWithAttachmentsData GetEntityData(CoreDataFlags flags) {
			return DataManager.GetEntityData<TObject, NotesWithAttachmentsData>(id, flags);
		}

		protected sealed override LockKey GetLockKey() {
			return LockKey.Create<TObject>((Guid)parent.Id, null);
		}
	}
}
