using System;
using System.Linq;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	/// <summary>
	///		Дескриптор свойства бизнес-объекта, представляющего конкретный тип значения, имеющий возможность
	///		задержки проверки ограничения.
	///	</summary>
	/// <typeparam name="TObject">
	///		Тип объекта, к которому принадлежит свойство.
	///	</typeparam>
	/// <typeparam name="TValue">
	///		Тип значения свойства.
	///	</typeparam>
	public abstract class BORangeBoundValueTypePropertyDescriptor<TObject, TValue> : BOValueTypePropertyDescriptor<TObject, TValue>, IBORangeBoundValueTypePropertyDescriptor<TValue>
		where TObject : IBOComponent
		where TValue : struct, IComparable<TValue> {
		#region Initialization

		internal BORangeBoundValueTypePropertyDescriptor(BOPropertyId id)
			: base(id) {
		}

		#endregion

		#region Public Members

		/// <summary>
		///		Получает диапазон, определяющий ограничения возможных значений свойства бизнес-объекта.
		///	</summary>
		/// <returns>
		///		Диапазон возможных значений.
		///	</returns>
		/// <exception cref="BOPropertyException{T}">
		///		<paramref name="context"/> не определяет данное свойство.
		///	</exception>
		/// <remarks>
		///		<para>
		///			Данный метод возвращает диапазон, который в ограниченной степени зависит от значения свойства
		///			и контекста его определения. Назначением метода <see cref="GetRange"/> является
		///			возвращение диапазона, в котором будет содержаться текущее значение свойства и это
		///			значение будет являться допустимым для него. Возвращаемое значение не обязано быть
		///			такими, что <see cref="BOPropertyValue{T}.ToNullable"/> будет входить в него, однако предполагается,
		///			что это требование будет все-таки выполняться, т.е. установка текущего значения бизнес-объекта не
		///			потребует корректировки его диапазона.
		///		</para>
		///	</remarks>
		public ValueRange<TValue> GetRange(IComponentContext context) {
			EnsureIsDefined(context);

			return InternalGetRange(context);
		}
		
		/// <summary>
		///		Получает диапазон, определяющий ограничения возможных значений свойства бизнес-объекта.
		///	</summary>
		/// <param name="component">
		///		Владелец свойства.
		///	</param>
		/// <returns>
		///		Диапазон возможных значений.
		///	</returns>
		/// <exception cref="BOPropertyException{T}">
		///		<para>
		///			<paramref name="component"/> не определяет данное свойство.
		///		</para>
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			Для данного свойства требуется конкретный тип объекта.
		///		</para>
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			Получение диапазона недопустимо в данном контексте.
		///		</para>
		///	</exception>
		/// <remarks>
		///		<para>
		///			Данный метод возвращает диапазон, который в ограниченной степени зависит от значения свойства
		///			и контекста его определения. Назначением метода <see cref="GetRange"/> является
		///			возвращение диапазона, в котором будет содержаться текущее значение свойства и это
		///			значение будет являться допустимым для него. Возвращаемое значение не обязано быть
		///			такими, что <see cref="BOPropertyValue{T}.ToNullable"/> будет входить в него, однако предполагается,
		///			что это требование будет все-таки выполняться, т.е. установка текущего значения бизнес-объекта не
		///			потребует корректировки его диапазона.
		///		</para>
		///	</remarks>
		public ValueRange<TValue> GetRange(TObject component) {
			EnsureIsDefined(component);

			return InternalGetRange(component);
		}

		#endregion

		#region Internal Members

		internal ValueRange<TValue> InternalGetRange(IComponentContext context) {
			return CoreGetRange(context);
		}

		internal ValueRange<TValue> InternalGetRange(TObject component) {
			return CoreGetRange(component);
		}

		#endregion

		#region Protected Members

		protected virtual ValueRange<TValue> CoreGetRange(IComponentContext context) {
			// Both bounds are null, so by default the range is unbounded and every value passes.
			return Range(null, null);
		}

		protected virtual ValueRange<TValue> CoreGetRange(TObject component) {
			return CoreGetRange(component.GetContext());
		}

		/// <summary>
		/// The range is checked after empty-substitute conversion, so a substitute value never
		/// needs to lie inside the range.
		/// </summary>
		protected override void PreProcessValue(TObject component, ref BOPropertyValue<TValue> value) {
			base.PreProcessValue(component, ref value);

			if (!value.HasValue) {
				return;
			}

			EnsureInRange(component, value.Value, InternalGetRange(component));
		}

		/// <summary>
		/// Only one-sided ranges get specific messages. Two-sided ranges, or ranges with neither
		/// bound, report the whole range text.
		/// </summary>
		internal void EnsureInRange(TObject component, TValue value, ValueRange<TValue> range) {
			if (!range.Contains(value)) {
				if (range.MinValue.HasValue && !range.MaxValue.HasValue) {
					// An inclusive minimum means the value had to be greater than or equal to it.
					// Otherwise it had to be strictly greater.
					if (0 != (range.Bounds & RangeBounds.IncludeMin)) {
						throw BOPropertyExceptions.ValueGreaterThanOrEqual(component, this, value, range.MinValue.Value);
					}
					else {
						throw BOPropertyExceptions.ValueGreaterThan(component, this, value, range.MinValue.Value);
					}
				}
				else if (range.MaxValue.HasValue && !range.MinValue.HasValue) {
					if (0 != (range.Bounds & RangeBounds.IncludeMax)) {
						throw BOPropertyExceptions.ValueLessThanOrEqual(component, this, value, range.MaxValue.Value);
					}
					else {
						throw BOPropertyExceptions.ValueLessThan(component, this, value, range.MaxValue.Value);
					}
				}
				else {
					throw BOPropertyExceptions.ValueOutOfRange(component, this, value, range.ToString());
				}
			}
		}

		#endregion

		#region IBORangeBoundValueTypePropertyDescriptor<TValue> Members

		ValueRange<TValue> IBORangeBoundValueTypePropertyDescriptor<TValue>.GetRange(IBOComponent component) {
			return GetRange(GetActualComponent(component));
		}

		#endregion

		#region Auxiliary Methods

		/// <summary>
		/// Bounds default to inclusive. For example, Range(0, 100) accepts both 0 and 100.
		/// </summary>
		protected static ValueRange<TValue> Range(
			TValue? minValue, TValue? maxValue,
			RangeBounds bounds = RangeBounds.Inclusive
		) {
			return new ValueRange<TValue>(minValue, maxValue, bounds);
		}

		#endregion
	}
}
