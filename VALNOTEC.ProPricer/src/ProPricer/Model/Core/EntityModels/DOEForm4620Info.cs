/*
 * Attaches a DOE Form 4620 entity to a single parent business entity and reuses the parent's Id as
 * its own. Initialize(parent) sets the parent and id, pulls Master data and then marks the entity
 * Loaded. PullContent handles both an unsaved parent and a missing stored record by substituting
 * an empty DTO, so initialization does not depend on stored data existing. Updates and locks are
 * keyed by the same id and typed by TObject.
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
	public abstract class DOEForm4620Info<TParent, TObject>
		: VALNOTEC.ProPricer.Model.General.DOEForm4620Info
		where TParent : VALNOTEC.ProPricer.Model.General.BusinessEntity
		where TObject : DOEForm4620Info<TParent, TObject> {
		TParent parent;
		
		private protected DOEForm4620Info() {
		}

		internal void Initialize(TParent parent) {
			OnPreinitialize(parent);
			// PullContent never returns null, so Initialize always receives a DTO.
			Initialize(PullContent(VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master));
			SetStateFlags(VALNOTEC.ProPricer.Model.General.StateFlags.Loaded, true);
		}
		void OnPreinitialize(TParent parent) {
			this.parent = parent;
			OnPreInitialize();
			id = parent.Id;
		}

		/// <summary>
		/// The descriptor is looked up by the concrete TObject type, so each derived form gets its
		/// own descriptor.
		/// </summary>
		public static VALNOTEC.ProPricer.Model.General.BODescriptor GetDescriptor() {
			return VALNOTEC.ProPricer.Model.General.BODescriptor.GetDescriptor<TObject>();
		}

		protected override VALNOTEC.ProPricer.Model.General.BODescriptor GetComponentDescriptor() {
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

		protected override VALNOTEC.ProPricer.Data.Core.LockKey GetLockKey() {
			return VALNOTEC.ProPricer.Data.Core.LockKey.Create<TObject>((Guid)id, null);
		}
		protected override VALNOTEC.ProPricer.Data.Core.DTO.DOEForm4620InfoData PullContent(VALNOTEC.ProPricer.Data.Core.CoreDataFlags flags) {
			// Example: a parent that is not persistent skips the DataManager call, so a call from
			// Initialize yields an empty DTO with DataFlags = Master.
			var data = parent.IsPersistent() ? DataManager.GetEntityData<TObject, VALNOTEC.ProPricer.Data.Core.DTO.DOEForm4620InfoData>(id, flags) : null;
			if (data == null) {
				data = new VALNOTEC.ProPricer.Data.Core.DTO.DOEForm4620InfoData();
				data.DataFlags = flags;
			}
			return data;
		}
		internal override sealed VALNOTEC.ProPricer.Data.Core.Modification GetUpdateCommand(VALNOTEC.ProPricer.Data.Core.DTO.DOEForm4620InfoData data) {
			return VALNOTEC.ProPricer.Data.Core.Modification.UpdateEntity<TObject, VALNOTEC.ProPricer.Data.Core.DTO.DOEForm4620InfoData>(id, data);
		}
	}
}
