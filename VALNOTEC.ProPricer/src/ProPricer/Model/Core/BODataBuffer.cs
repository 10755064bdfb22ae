/*
 * Root data buffer bound to one owning business object; it is its own root and is the reference
 * source in the owner's reference manager. Initialize sets the owner, and a null owner means
 * disposed. IsActive also requires the owner to be accessible and to hold this very buffer as its
 * DataBuffer, so a clone that is not installed reads as inactive. Clone copies the fields
 * memberwise, lets subclasses adjust the copy, then duplicates this buffer's reference entries for
 * the clone.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BODataBuffer : BOCoreDataBuffer, IBOReference {
		BusinessObject owner;

		internal BODataBuffer() {
		}

		internal sealed override BOCoreDataBuffer ParentDataBuffer => null;

		internal sealed override BODataBuffer RootDataBuffer => this;

		internal sealed override BusinessObject Owner => owner;

		internal sealed override bool IsDisposed => owner == null;

		internal override bool IsActive => owner != null && owner.IsAccessible() && ReferenceEquals(owner.DataBuffer, this);

		internal virtual string OwnerTitle => null;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		BusinessObject IBOReference.Owner => owner;

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		bool IBOReference.IsActive => IsActive;

		/// <summary>
		/// Requires an owner, because it reads owner.ReferenceManager; before Initialize or after
		/// Dispose the owner is null.
		/// </summary>
		internal BODataBuffer Clone() {
			var clone = (BODataBuffer)MemberwiseClone();
			clone.InitializeClone();
			owner.ReferenceManager.CloneSourceReferences(this, clone);
			return clone;
		}

		internal virtual void Initialize(BusinessObject owner) {
			this.owner = owner;
		}

		protected virtual void InitializeClone() {
		}

		/// <summary>
		/// Setting owner to null makes a second call skip the reference clearing.
		/// </summary>
		internal override void Dispose() {
			if (owner != null) {
				owner.ReferenceManager.ClearSourceReferences(this);
				owner = null;
			}
			base.Dispose();
		}

		/// <summary>
		/// By default only an active buffer blocks deleting a target it references.
		/// </summary>
		internal virtual bool AllowDeleteReferenced(BusinessObject target) {
			return !IsActive;
		}

		internal virtual void OnClearTargetReferences(BusinessObject target) {
		}

		bool IBOReference.AllowDeleteReferenced(BusinessObject target) => AllowDeleteReferenced(target);

		void IBOReference.OnClearTargetReferences(BusinessObject target) => OnClearTargetReferences(target);
	}
}
