/*
 * Binds a cover-sheet entity one-to-one to a parent business entity and takes the parent's Id as
 * its own id. Initialize(parent) first stores the parent and id. It then loads data either from a
 * fresh DTO, when the parent is not yet persistent, or through PullContent, which reads by that id
 * from DataManager. The same id keys update commands and lock keys, so Initialize must run before
 * any load, save or lock.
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
	public abstract class CoverSheetInfo<TParent, TObject>
		: VALNOTEC.ProPricer.Model.General.CoverSheetInfo
		where TParent : VALNOTEC.ProPricer.Model.General.BusinessEntity
		where TObject : CoverSheetInfo<TParent, TObject> {
		TParent parent;
		
		internal CoverSheetInfo() {
		}

		internal void Initialize(TParent parent) {
			OnPreinitialize(parent);
			// A non-persistent parent has nothing stored yet, so a new DTO flagged Master is used
			// instead of a DataManager read.
			var data = !parent.IsPersistent() ? new VALNOTEC.ProPricer.Data.Core.DTO.CoverSheetInfoData {DataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master} : PullContent(VALNOTEC.ProPricer.Data.Core.CoreDataFlags.Master);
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

		/// <summary>
		/// Gets the parent collection.
		/// </summary>
		public new Null ParentCollection {
			// There is no owning collection because the entity hangs directly off its parent, so
			// this property and GetParentCollection both return null.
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

		protected override VALNOTEC.ProPricer.Data.Core.DTO.CoverSheetInfoData PullContent(VALNOTEC.ProPricer.Data.Core.CoreDataFlags flags) {
			return DataManager.GetEntityData<TObject, VALNOTEC.ProPricer.Data.Core.DTO.CoverSheetInfoData>(id, flags);
		}
		internal override sealed VALNOTEC.ProPricer.Data.Core.Modification GetUpdateCommand(VALNOTEC.ProPricer.Data.Core.DTO.CoverSheetInfoData data) {
			return VALNOTEC.ProPricer.Data.Core.Modification.UpdateEntity<TObject, VALNOTEC.ProPricer.Data.Core.DTO.CoverSheetInfoData>(id, data);
		}

		protected override VALNOTEC.ProPricer.Data.Core.LockKey GetLockKey() {
			return VALNOTEC.ProPricer.Data.Core.LockKey.Create<TObject>((Guid)id, null);
		}
	}
}
