/*
 * Handles a date-like property whose values are TimeFrame and whose allowed values come from a
 * TimePeriod. Subclasses supply the period for a context. For a component, the period defaults to
 * the one for that component's context. Public GetPeriod checks that the property is defined, then
 * goes through InternalGetPeriod to CoreGetPeriod. When a value is set, PreProcessValue converts
 * the value into the period's unit and rejects it if it lies outside the period. Generic values
 * are converted into that same unit.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	public abstract class BODatePropertyDescriptor<TObject> : BOValueTypePropertyDescriptor<TObject, TimeFrame>, IBODatePropertyDescriptor
		where TObject : IBOComponent {
		#region Initialization

		internal BODatePropertyDescriptor(BOPropertyId id) : base(id) { }

		#endregion

		#region Public Members

		public TimePeriod GetPeriod(IComponentContext context) {
			EnsureCanGetPeriod(context);

			return InternalGetPeriod(context);
		}

		public TimePeriod GetPeriod(TObject component) {
			EnsureCanGetPeriod(component);

			return InternalGetPeriod(component);
		}

		#endregion

		#region Internal Members

		internal TimePeriod InternalGetPeriod(IComponentContext context) {
			return CoreGetPeriod(context);
		}

		internal TimePeriod InternalGetPeriod(TObject component) {
			return CoreGetPeriod(component);
		}

		#endregion

		#region Protected Members

		protected virtual void EnsureCanGetPeriod(IComponentContext context) {
			EnsureIsDefined(context);
		}

		protected virtual void EnsureCanGetPeriod(TObject component) {
			EnsureIsDefined(component);
		}

		protected virtual TimePeriod CoreGetPeriod(TObject component) {
			return CoreGetPeriod(component.GetContext());
		}

		protected abstract TimePeriod CoreGetPeriod(IComponentContext context);

		protected sealed override TimeFrame ConvertGenericValue(TObject component, object value) {
			return TimeFrame.FromObject(value, InternalGetPeriod(component).Unit);
		}

		/// <summary>
		/// The base step runs first, so a value equal to the empty substitute is already empty and
		/// returns below without any period check.
		/// </summary>
		protected override void PreProcessValue(TObject component, ref BOPropertyValue<TimeFrame> value) {
			base.PreProcessValue(component, ref value);

			if (!value.HasValue) {
				return;
			}

			var period = InternalGetPeriod(component);

			// The value is converted to the period's unit before Includes is called, so the bounds
			// are compared in the same unit.
			if (value.Value.Unit != period.Unit) {
				value.ConvertTo(value.Value.ConvertTo(period.Unit));
			}

			if (!period.Includes(value.Value)) {
				// Periods with one bound and a real unit get a specific message. Those with both
				// bounds, no bounds or TimeUnit.None fall through to the generic out-of-range
				// error.
				if (period.Unit != TimeUnit.None) {
					if (period.HasStart && !period.HasEnd) {
						throw BOPropertyExceptions.ValueGreaterThanOrEqual(component, this, value.Value, period.Start);
					}
					else if (period.HasEnd && !period.HasStart) {
						throw BOPropertyExceptions.ValueLessThanOrEqual(component, this, value.Value, period.End);
					}
				}

				throw BOPropertyExceptions.ValueOutOfRange(component, this, value.Value, period.ToString());
			}
		}

		#endregion

		#region IBODatePropertyDescriptor Members

		TimePeriod IBODatePropertyDescriptor.GetPeriod(IBOComponent component) {
			return GetPeriod(GetActualComponent(component));
		}

		#endregion
	}
}
