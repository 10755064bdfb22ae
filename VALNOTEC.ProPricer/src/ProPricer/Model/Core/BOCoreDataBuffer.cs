/*
 * Base for a business object's data buffers, where each buffer is either a root or nested under a
 * parent, and reports its root, owning business object and lifecycle state. SetReferenceField
 * assigns a business-object field and keeps the owner's reference manager in step.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BOCoreDataBuffer : CoreDataObject {
		internal BOCoreDataBuffer() {
		}

		internal abstract BOCoreDataBuffer ParentDataBuffer { get; }

		internal abstract BODataBuffer RootDataBuffer { get; }

		internal abstract BusinessObject Owner { get; }

		internal abstract bool IsDisposed { get; }

		internal abstract bool IsActive { get; }

		internal virtual void Dispose() {
		}

		/// <summary>
		/// Assigning the same instance again returns false and leaves the counts alone. References
		/// are recorded against the root buffer. The new target is added before the old one is
		/// released.
		/// </summary>
		internal bool SetReferenceField<T>(ref T field, T value) where T : IBusinessObject {
			if (ReferenceEquals(field, value)) return false;
			BODataBuffer root = RootDataBuffer;
			if (value != null && value.Component.IsReferenceable()) {
				root.Owner.ReferenceManager.AddReference(root, value.Component);
			}
			if (field != null && field.Component.IsReferenced()) {
				root.Owner.ReferenceManager.RemoveReference(root, field.Component);
			}
			field = value;
			return true;
		}
	}
}
