/*
 * Buffer nested under a parent, taking its root, owner and active state from the parent chain; it
 * counts as disposed once its parent link is cleared. Clone binds the copy to the new parent
 * before InitializeClone runs, and registers no references.
 */
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BOSubDataBuffer : BOCoreDataBuffer {
		BOCoreDataBuffer parentDataBuffer;

		internal BOSubDataBuffer(BOCoreDataBuffer parentDataBuffer) {
			this.parentDataBuffer = parentDataBuffer;
		}

		internal sealed override BOCoreDataBuffer ParentDataBuffer => parentDataBuffer;

		internal sealed override BODataBuffer RootDataBuffer => parentDataBuffer?.RootDataBuffer;

		internal sealed override BusinessObject Owner => parentDataBuffer?.Owner;

		internal sealed override bool IsDisposed => parentDataBuffer == null;

		internal sealed override bool IsActive => parentDataBuffer != null && parentDataBuffer.IsActive;

		internal BOSubDataBuffer Clone(BOCoreDataBuffer newParentDataBuffer) {
			var result = (BOSubDataBuffer)MemberwiseClone();
			result.parentDataBuffer = newParentDataBuffer;
			result.InitializeClone();
			return result;
		}

		protected virtual void InitializeClone() {
		}

		internal override void Dispose() {
			parentDataBuffer = null;
			base.Dispose();
		}
	}
}
