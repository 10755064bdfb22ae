/*
 * Attaches an FWP form entity to one parent business entity, whose Id becomes this entity's id.
 * Initialize(parent) stores the parent and id, calls PullContent with Master and sets the Loaded
 * flag. PullContent substitutes an empty DTO whenever the parent is unsaved or no stored data
 * comes back. The typed data-buffer variant derives from this class and supplies the buffer and
 * edit context.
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
	public abstract class FWPFormInfo<TParent, TObject>
		: VALNOTEC.ProPricer.Model.General.FWPFormInfo
		where TParent : VALNOTEC.ProPricer.Model.General.BusinessEntity
		where TObject : FWPFormInfo<TParent, TObject> {
		TParent parent;
		
		private protected FWPFormInfo() {
		}

		internal void Initialize(TParent parent) {
			OnPreinitialize(parent);
			Initialize(PullContent(VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master));
			SetStateFlags(VALNOTEC.ProPricer.Model.General.StateFlags.Loaded, true);
		}
		/// <summary>
		/// The parent is assigned before the base OnPreInitialize runs, and id is read from it
		/// afterwards; a null parent throws at parent.Id.
		/// </summary>
		void OnPreinitialize(TParent parent) {
			this.parent = parent;
			OnPreInitialize();
			id = parent.Id;
		}

		public static VALNOTEC.ProPricer.Model.General.BODescriptor GetDescriptor() {
			return VALNOTEC.ProPricer.Model.General.BODescriptor.GetDescriptor<TObject>();
		}

		protected override VALNOTEC.ProPricer.Model.General.BODescriptor GetComponentDescriptor() {
			return FWPFormInfo<TParent, TObject>.GetDescriptor();
		}

		/// <summary>
		/// Gets the parent.
		/// </summary>
		public TParent Parent {
			get { return parent; }
		}

		/// <summary>
		/// Gets the parent collection.
		/// </summary>
		public new Null ParentCollection {
			get { return null; }
		}

		internal new TParent ParentEntity {
			get { return parent; }
		}

		protected sealed override CoreObject GetParentObject() {
			return parent;
		}

		protected sealed override CoreCollection GetParentCollection() {
			return null;
		}

		protected override VALNOTEC.ProPricer.Data.Core.LockKey GetLockKey() {
			// The lock is scoped to TObject and the id; the cast relies on id having been set from
			// parent.Id in OnPreinitialize.
			return VALNOTEC.ProPricer.Data.Core.LockKey.Create<TObject>((Guid)id, null);
		}
		protected override VALNOTEC.ProPricer.Data.Core.DTO.FWPFormInfoData PullContent(VALNOTEC.ProPricer.Data.Core.CoreDataFlags flags) {
			var data = parent.IsPersistent() ? DataManager.GetEntityData<TObject, VALNOTEC.ProPricer.Data.Core.DTO.FWPFormInfoData>(id, flags) : null;
			// This covers both the unsaved-parent case and a null result from DataManager, and the
			// requested flags are copied onto the new DTO.
			if (data == null) {
				data = new VALNOTEC.ProPricer.Data.Core.DTO.FWPFormInfoData();
				data.DataFlags = flags;
			}
			return data;
		}
		internal override sealed VALNOTEC.ProPricer.Data.Core.Modification GetUpdateCommand(VALNOTEC.ProPricer.Data.Core.DTO.FWPFormInfoData data) {
			return VALNOTEC.ProPricer.Data.Core.Modification.UpdateEntity<TObject, VALNOTEC.ProPricer.Data.Core.DTO.FWPFormInfoData>(id, data);
		}
	}
}
