using System;

using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract partial class BOPropertyDescriptor<TObject> {
		#region Component Members

		/// <summary>
		/// Asked only when the context gave no actual descriptor; the descriptor stands for itself.
		/// </summary>
		protected virtual BOPropertyDescriptor<TObject> CoreGetActualDescriptor(TObject component) {
			return this;
		}

		/// <summary>
		/// Asked only when the context attribute is not fixed; the context value holds by default.
		/// </summary>
		protected virtual string CoreGetDescription(TObject component) {
			return CoreGetDescription(component.GetContext()).Value;
		}

		protected virtual bool CoreIsCalculable(TObject component) {
			return CoreIsCalculable(component.GetContext()).Value;
		}

		protected virtual bool CoreIsRequired(TObject component) {
			return CoreIsRequired(component.GetContext()).Value;
		}

		protected virtual bool CoreIsUndefined(TObject component) {
			return CoreIsUndefined(component.GetContext()).Value;
		}

		#endregion
	}

	public abstract partial class BOPropertyDescriptor<TObject, TValue> {
		#region Value Members

		protected abstract BOPropertyValue<TValue> CoreGetValue(TObject component);

		/// <summary>
		/// Calculated properties store nothing; only descriptors of stored values override this.
		/// </summary>
		protected virtual void CoreSetValue(TObject component, BOPropertyValue<TValue> value) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Read only when SupportsActualValue is set; the stored value is the actual one by default.
		/// </summary>
		protected virtual BOPropertyValue<TValue> CoreGetActualValue(TObject component) {
			return CoreGetValue(component);
		}

		#endregion
	}
}
