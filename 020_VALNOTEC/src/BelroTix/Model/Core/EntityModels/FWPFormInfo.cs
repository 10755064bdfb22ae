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
	/// Base for an FWP form record owned by one parent and stored under the parent's id; it has no
	/// parent collection.
	/// </summary>
	public abstract class FWPFormInfo<TParent, TObject>
		: VALNOTEC.BelroTix.Model.General.FWPFormInfo
		where TParent : VALNOTEC.BelroTix.Model.General.BusinessEntity
		where TObject : FWPFormInfo<TParent, TObject> {
		TParent parent;
		
		private protected FWPFormInfo() {
		}

		internal void Initialize(TParent parent) {
			OnPreinitialize(parent);
			// Loaded is set only after Initialize succeeds with the pulled data.
			Initialize(PullContent(VALNOTEC.BelroTix.Data.Core.CoreDataFlags.Master));
			SetStateFlags(VALNOTEC.BelroTix.Model.General.StateFlags.Loaded, true);
		}
		void OnPreinitialize(TParent parent) {
			this.parent = parent;
			OnPreInitialize();
			// The id always equals the parent's id, which is also what the lock key and the update
			// command use.
			id = parent.Id;
		}

		public static VALNOTEC.BelroTix.Model.General.BODescriptor GetDescriptor() {
			return VALNOTEC.BelroTix.Model.General.BODescriptor.GetDescriptor<TObject>();
		}

		protected override VALNOTEC.BelroTix.Model.General.BODescriptor GetComponentDescriptor() {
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

		protected override VALNOTEC.BelroTix.Data.Core.LockKey GetLockKey() {
			return VALNOTEC.BelroTix.Data.Core.LockKey.Create<TObject>((Guid)id, null);
		}
		protected override VALNOTEC.BelroTix.Data.Core.DTO.FWPFormInfoData PullContent(VALNOTEC.BelroTix.Data.Core.CoreDataFlags flags) {
			// Stored data is read only for a persistent parent; when nothing is stored, the code
			// below returns an empty record with the requested flags.
			var data = parent.IsPersistent() ? DataManager.GetEntityData<TObject, VALNOTEC.BelroTix.Data.Core.DTO.FWPFormInfoData>(id, flags) : null;
			if (data == null) {
				data = new VALNOTEC.BelroTix.Data.Core.DTO.FWPFormInfoData();
				data.DataFlags = flags;
			}
			return data;
		}
		internal override sealed VALNOTEC.BelroTix.Data.Core.Modification GetUpdateCommand(VALNOTEC.BelroTix.Data.Core.DTO.FWPFormInfoData data) {
			return VALNOTEC.BelroTix.Data.Core.Modification.UpdateEntity<TObject, VALNOTEC.BelroTix.Data.Core.DTO.FWPFormInfoData>(id, data);
		}
	}
}
