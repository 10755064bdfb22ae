using System;
using VALNOTEC.Core;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Data.Core;
using VALNOTEC.BelroTix.Data.Core.DTO;
using VALNOTEC.BelroTix.Model.Core.DataBuffers;
using VALNOTEC.BelroTix.Model.Core.Managers;
using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Core.EntityModels {
	/// <summary>
	/// Base for a DOE form 4620 record owned by one parent and stored under the parent's id.
	/// </summary>
	public abstract class DOEForm4620Info<TParent, TObject>
		: VALNOTEC.BelroTix.Model.General.DOEForm4620Info
		where TParent : VALNOTEC.BelroTix.Model.General.BusinessEntity
		where TObject : DOEForm4620Info<TParent, TObject> {
		TParent parent;
		
		private protected DOEForm4620Info() {
		}

		internal void Initialize(TParent parent) {
			OnPreinitialize(parent);
			// The Loaded flag is set only after the content has been pulled and applied, so a
			// failure during loading leaves the object not marked as loaded.
			Initialize(PullContent(VALNOTEC.BelroTix.Data.Core.CoreDataFlags.Master));
			SetStateFlags(VALNOTEC.BelroTix.Model.General.StateFlags.Loaded, true);
		}
		/// <summary>
		/// The parent is assigned first and the id is taken from it last; PullContent relies on
		/// both being set.
		/// </summary>
		void OnPreinitialize(TParent parent) {
			this.parent = parent;
			OnPreInitialize();
			id = parent.Id;
		}

		public static VALNOTEC.BelroTix.Model.General.BODescriptor GetDescriptor() {
			return VALNOTEC.BelroTix.Model.General.BODescriptor.GetDescriptor<TObject>();
		}

		protected override VALNOTEC.BelroTix.Model.General.BODescriptor GetComponentDescriptor() {
			return DOEForm4620Info<TParent, TObject>.GetDescriptor();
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

		protected override VALNOTEC.BelroTix.Data.Core.LockKey GetLockKey() {
			return VALNOTEC.BelroTix.Data.Core.LockKey.Create<TObject>((Guid)id, null);
		}
		protected override VALNOTEC.BelroTix.Data.Core.DTO.DOEForm4620InfoData PullContent(VALNOTEC.BelroTix.Data.Core.CoreDataFlags flags) {
			// Nothing is fetched for a parent that is not persistent, and a missing stored record
			// also yields null; both cases fall through to an empty record.
			var data = parent.IsPersistent() ? DataManager.GetEntityData<TObject, VALNOTEC.BelroTix.Data.Core.DTO.DOEForm4620InfoData>(id, flags) : null;
			if (data == null) {
				data = new VALNOTEC.BelroTix.Data.Core.DTO.DOEForm4620InfoData();
				// The empty record carries the requested flags, so callers see the same data flags
				// whether or not anything was stored.
				data.DataFlags = flags;
			}
			return data;
		}
		internal override sealed VALNOTEC.BelroTix.Data.Core.Modification GetUpdateCommand(VALNOTEC.BelroTix.Data.Core.DTO.DOEForm4620InfoData data) {
			return VALNOTEC.BelroTix.Data.Core.Modification.UpdateEntity<TObject, VALNOTEC.BelroTix.Data.Core.DTO.DOEForm4620InfoData>(id, data);
		}
	}
}
