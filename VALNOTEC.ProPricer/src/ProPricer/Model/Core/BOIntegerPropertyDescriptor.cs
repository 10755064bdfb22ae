/*
 * Fixes precision, input precision and context precision at zero digits. Because these overrides
 * are sealed, integer subclasses cannot change them.
 */
using System;

using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BOIntegerPropertyDescriptor<TObject, TValue> : BONumericPropertyDescriptor<TObject, TValue>
		where TObject : IBOComponent
		where TValue : struct, IEquatable<TValue>, IComparable<TValue> {

		internal BOIntegerPropertyDescriptor(BOPropertyId id) : base(id) {
		}

		protected sealed override int? CoreGetPrecision(IComponentContext context) {
			return 0;
		}

		protected sealed override int? CoreGetPrecision(TObject component) {
			return 0;
		}

		protected sealed override int? CoreGetInputPrecision(TObject component) {
			return 0;
		}
	}
}
