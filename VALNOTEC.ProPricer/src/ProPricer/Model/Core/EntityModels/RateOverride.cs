/*
 * Base for rate-override entities owned by a Proposal, split into a collection type and an item
 * type. Items take their permissions from their owning collection, and both levels route
 * permission demands through ToEdit. The collection can copy its contents to another proposal's
 * collection once the source is persisted and the target is accessible.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels {
	public abstract class RateOverride<TCollection, TObject, TData, TDataBuffer, TEditContext>
		: BusinessEntity<Proposal, TCollection, TObject, TData, TDataBuffer, TEditContext>
		where TCollection : RateOverride<TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection
		where TObject : RateOverride<TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject
		where TData : CoreEntityData
		where TDataBuffer : BODataBuffer
		where TEditContext : BOEditContext<TDataBuffer> {
		internal RateOverride() {
		}

		public abstract class BMCollection
			: BusinessEntity<Proposal, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMCollection, ICopyable<TCollection> {
			internal BMCollection() {
			}
			
			protected override sealed PermissionSet GetPermissionsCore() {
				return base.GetPermissionsCore().FromEdit();
			}
			protected override sealed void DemandPermissionsCore(PermissionSet items) {
				base.DemandPermissionsCore(items.ToEdit());
			}

			public void CopyTo(TCollection target) {
				if (target == null)
					throw new ArgumentNullException(nameof(target));
				// Copying onto itself, or onto a collection under the same proposal, is rejected.
				if (target == this || target.Parent == Parent)
					throw new InvalidOperationException();

				using (var scope = OpenAccessibleScope()) {
					// These checks run inside the accessible scope, so the copy proceeds only for
					// a persisted source and an accessible target.
					EnsureStateCondition(IsPersistent());
					target.EnsureIsAccessible();
					CopyToCore(target);
				}
			}

			protected abstract void CopyToCore(TCollection target);
		}

		public abstract class BMObject
			: BusinessEntity<Proposal, TCollection, TObject, TData, TDataBuffer, TEditContext>.BMObject, ITimescaleProvider {
			internal BMObject() {
			}

			protected sealed override PermissionSet GetPermissionsCore() {
				// Items return the collection's permissions directly instead of computing their
				// own.
				return parentCollection.GetPermissions();
			}
			protected override sealed void DemandPermissionsCore(PermissionSet items) {
				base.DemandPermissionsCore(items.ToEdit());
			}

			public abstract TimeUnit Timescale { get; }
		}
	}
}
