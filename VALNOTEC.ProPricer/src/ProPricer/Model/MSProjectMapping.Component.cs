/*
 * Stores a single trimmed text value for each proposal. The entity uses the proposal's id as its
 * own, so loading, update commands and locking are all keyed by that id. Initialize either pulls
 * master data for a persistent proposal or starts from an empty master record; a second overload
 * takes data already in hand. Changes count as modifications by comparing the buffer with the edit
 * context's original.
 */
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model {
	[BODescriptorType(typeof(Descriptor))]
	[BMRedirectParent]
	public sealed class MSProjectMapping : BusinessEntity<MSProjectMappingData, MSProjectMappingDataBuffer, BOEditContext<MSProjectMappingDataBuffer>>, IParentContent {
		/// <summary>
		/// Set once in OnPreinitialize; it backs Parent, ParentEntity, the parent object and the
		/// lock key.
		/// </summary>
		private Proposal parent;

		#region Constructors

		private MSProjectMapping() {}

		/// <summary>
		/// A persistent proposal has stored data to pull; a new one starts from an empty record
		/// flagged as Master data.
		/// </summary>
		internal void Initialize(Proposal parent) {
			OnPreinitialize(parent);

			if (parent.IsPersistent())
				Initialize(PullContent(CoreDataFlags.Master));
			else
				Initialize(new MSProjectMappingData {
					DataFlags = CoreDataFlags.Master
				});
		}

		/// <summary>
		/// For callers that already have the data, so nothing is pulled from storage.
		/// </summary>
		internal void Initialize(Proposal parent, MSProjectMappingData data) {
			OnPreinitialize(parent);
			Initialize(data);
		}

		/// <summary>
		/// Stores the parent before the base pre-initialization and takes the parent's id, which
		/// every later pull, update and lock depends on.
		/// </summary>
		private void OnPreinitialize(Proposal parent) {
			this.parent = parent;
			OnPreInitialize();

			id = parent.Id;
		}
		#endregion

		#region Utilities

		public static BODescriptor GetDescriptor() {
			return BODescriptor.GetDescriptor<MSProjectMapping>();
		}

		protected override BODescriptor GetComponentDescriptor() { return GetDescriptor(); }
		#endregion

		#region Properties

		public Proposal Parent {
			get { return parent; }
		}
		/// <summary>
		/// Always null, because the mapping hangs directly off the proposal and not off a
		/// collection.
		/// </summary>
		public Null ParentCollection {
			get { return null; }
		}

		internal Proposal ParentEntity {
			get { return parent; }
		}
		#endregion

		#region Entity Management

		protected override CoreObject GetParentObject() { return parent; }
		protected override CoreCollection GetParentCollection() { return null; }

		/// <summary>
		/// Builds the update with the shared proposal id.
		/// </summary>
		internal override Modification GetUpdateCommand(MSProjectMappingData data) {
			return new Modification.MSProjectMappingUpdate(id, data);
		}

		/// <summary>
		/// Loads by the proposal id with the requested flags.
		/// </summary>
		protected override MSProjectMappingData PullContent(CoreDataFlags flags) {
			return DataManager.GetEntityData<MSProjectMapping, MSProjectMappingData>(id, flags);
		}

		/// <summary>
		/// A new mapping needs no default values.
		/// </summary>
		protected override void OnInitializeNew() {}

		protected override void UpdateContent(MSProjectMappingData source) {
			dataBuffer.UpdateContent(source);
		}

		protected override void PushContent(MSProjectMappingData target) {
			dataBuffer.PushContent(target);
		}

		/// <summary>
		/// Sets the Master flag only while the buffer differs from the original kept by the edit
		/// context.
		/// </summary>
		protected override void UpdateModificationFlags() {
			editContext.SetModificationFlags(CoreDataFlags.Master, !dataBuffer.DataEquals(editContext.OriginalDataBuffer));
		}
		#endregion

		#region Locking

		/// <summary>
		/// Locks per proposal, so only one holder per proposal at a time.
		/// </summary>
		protected override LockKey GetLockKey() { return LockKey.Create<MSProjectMapping>(parent.Id); }
		#endregion

		#region Validation

		/// <summary>
		/// No validation rules; the length limit is enforced in the Value setter.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules() { return Array<BOValidationRule>.Empty; }
		#endregion

		#region Properties

		/// <summary>
		/// The read runs under an accessible scope.
		/// </summary>
		public string Value {
			get {
				using (OpenAccessibleScope())
					return dataBuffer.Value;
			}

			// Requires an active edit. Null becomes an empty string and other input is trimmed, so
			// "  abc " is stored as "abc". An unchanged result returns early without raising
			// ContentChanged.
			set {
				using (this.OpenSynchronizationScope()) {
					EnsureIsEditing();

					value = value == null ? string.Empty : value.Trim();
					if (dataBuffer.Value == value) return;

					// The limit applies after trimming, so trailing spaces do not count toward the
					// 2097152 characters.
					if (value.Length > 2097152)
						throw new ProPricerException(ExceptionMessage.Format(BOPropertyExceptionMessage.ValueMaxLengthExceeded, 2097152));

					dataBuffer.Value = value;
					ContentChanged();
				}
			}
		}
		#endregion

		/// <summary>
		/// Adds nothing to the base descriptor; the mapping has no property descriptors of its own.
		/// </summary>
		private sealed class Descriptor : BODescriptor {
		}
	}
}
