/*
 * Keeps double values rounded. On set, a value is rounded to the component's input precision
 * through PPMath.Round, or to MaxPrecision digits when there is none. On read, stored values are
 * rounded to MaxPrecision. For example, 0.1 + 0.2 is read back as 0.3.
 */
using System;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	/// <summary>
	///		Дескриптор десятичного свойства бизнес-объекта, представляющего числовое значение.
	///	</summary>
	/// <typeparam name="TObject">
	///		Тип объекта, к которому принадлежит свойство.
	///	</typeparam>
	public abstract class BODecimalPropertyDescriptor<TObject> : BONumericPropertyDescriptor<TObject, double>
		where TObject : IBOComponent {

		public const int MaxPrecision = 14;

		internal BODecimalPropertyDescriptor(BOPropertyId id) : base(id) {
		}

		protected override void PreProcessValue(TObject component, ref BOPropertyValue<double> value) {

			// The empty substitute is left unrounded so that it still matches exactly and the base
			// step can turn it empty.
			if (value.HasValue && !IsEmptySubstitute(value.Value)) {
				var precision = this.InternalGetInputPrecision(component);
				if (precision.HasValue) {
					value.ConvertTo(PPMath.Round(value.Value, precision.Value));
				}
				else {
					value.ConvertTo(Math.Round(value.Value, MaxPrecision));
				}
			}

			// Rounding comes before the base step, so the range check sees the rounded value.
			base.PreProcessValue(component, ref value);
		}

		protected override void AdjustSourceValue(TObject component, ref BOPropertyValue<double> value) {
			if (value.HasValue) {
				value.ConvertTo(Math.Round(value.Value, MaxPrecision));
			}
			base.AdjustSourceValue(component, ref value);
		}

	}
}
