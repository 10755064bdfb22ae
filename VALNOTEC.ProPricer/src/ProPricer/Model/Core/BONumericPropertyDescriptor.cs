using System;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	/// <summary>
	/// 	Дескриптор свойства бизнес-объекта, представляющего числовое значение.
	/// </summary>
	/// <typeparam name="TObject">
	///		Тип объекта, к которому принадлежит свойство.
	///	</typeparam>
	/// <typeparam name="TValue">
	///		Тип значения свойства.
	///	</typeparam>
	public abstract class BONumericPropertyDescriptor<TObject, TValue> : BORangeBoundValueTypePropertyDescriptor<TObject, TValue>, IBONumericPropertyDescriptor<TValue>
		where TObject : IBOComponent
		where TValue : struct, IEquatable<TValue>, IComparable<TValue> {
		#region Initialization

		internal BONumericPropertyDescriptor(BOPropertyId id) : base(id) {
		}

		#endregion

		#region Public Members

		/// <summary>
		/// 	Получает значимость знаков после запятой в числовом значении свойства
		/// 	бизнес-объекта для указанного контекста.
		/// 	Контекст определяет бизнес-сделку или контейнер свойств.
		/// </summary>
		/// <param name="context">
		/// 	Контекст бизнес-объекта,
		/// 	значимость знаков после запятой которого необходимо получить.
		/// </param>
		/// <exception cref="BOPropertyException{T}">
		///		<paramref name="context"/> не определяет данное свойство.
		///	</exception>
		/// <returns>
		/// 	Значимость знаков после запятой в числовом значении свойства
		/// 	бизнес-объекта на основном рынке для указанного контекста.
		/// </returns>
		public int? GetPrecision(IComponentContext context) {
			EnsureIsDefined(context);

			return InternalGetPrecision(context);
		}

		/// <summary>
		/// 	Получает значимость знаков после запятой в числовом значении свойства
		/// 	бизнес-объекта.
		/// </summary>
		/// <param name="component">
		///		Владелец свойства.
		///	</param>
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
		///	</exception>
		/// <returns>
		/// 	Значимость знаков после запятой в числовом значении свойства
		/// 	бизнес-объекта на основном рынке.
		/// </returns>
		public int? GetPrecision(TObject component) {
			EnsureIsDefined(component);

			return InternalGetPrecision(component);
		}

		public int? GetInputPrecision(TObject component) {
			EnsureIsDefined(component);

			return InternalGetInputPrecision(component);
		}

		public Optional<Currency> GetCurrency(TObject component) {
			EnsureIsDefined(component);

			return InternalGetCurrency(component);
		}

		#endregion

		#region Internal Members

		internal int? InternalGetPrecision(IComponentContext context) {
			return CoreGetPrecision(context);
		}

		internal int? InternalGetPrecision(TObject component) {
			return CoreGetPrecision(component);
		}

		internal int? InternalGetInputPrecision(TObject component) {
			return CoreGetInputPrecision(component);
		}

		internal Optional<Currency> InternalGetCurrency(TObject component) {
			return CoreGetCurrency(component);
		}

		#endregion

		#region Protected Members

		protected virtual int? CoreGetPrecision(IComponentContext context) {
			return null;
		}

		protected virtual int? CoreGetPrecision(TObject component) {
			return CoreGetPrecision(component.GetContext());
		}

		/// <summary>
		/// Input precision defaults to display precision, so values are rounded on input to the
		/// digits that are shown.
		/// </summary>
		protected virtual int? CoreGetInputPrecision(TObject component) {
			return CoreGetPrecision(component);
		}

		/// <summary>
		/// Only components that provide a currency themselves report one. Others return Missing.
		/// </summary>
		protected virtual Optional<Currency> CoreGetCurrency(TObject component) {
			var dealProvider = component as ICurrencyProvider;
			if (dealProvider != null) {
				return dealProvider.Currency;
			}

			return Missing.Value;
		}

		protected sealed override TValue ConvertGenericValue(TObject component, object value) {
			// Strings are refused so that text is not parsed by Convert.ChangeType with the
			// current culture.
			if (value is String) {
				throw new InvalidCastException();
			}
			// Convert.ChangeType may throw OverflowException for values that do not fit, such as
			// 1e20 converted to int.
			return (TValue)Convert.ChangeType(value, ValueType);
		}

		#endregion

		#region IBONumericPropertyDescriptor Members

		int? IBONumericPropertyDescriptor.GetPrecision(IBOComponent component) {
			return GetPrecision(GetActualComponent(component));
		}

		Optional<Currency> IBONumericPropertyDescriptor.GetCurrency(IBOComponent component) {
			return GetCurrency(GetActualComponent(component));
		}

		#endregion
	}
}
