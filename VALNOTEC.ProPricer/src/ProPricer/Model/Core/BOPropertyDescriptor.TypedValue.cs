using System;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	/// <summary>
	///		Дескриптор свойства бизнес-объекта, представляющего конкретный тип значения.
	///	</summary>
	/// <typeparam name="TObject">
	///		Тип объекта, к которому принадлежит свойство.
	///	</typeparam>
	/// <typeparam name="TValue">
	///		Тип значения свойства.
	///	</typeparam>
	public abstract partial class BOPropertyDescriptor<TObject, TValue> : BOPropertyDescriptor<TObject>, IBOPropertyDescriptor<TValue>
		where TObject : IBOComponent {
		#region Initialization

		internal BOPropertyDescriptor(BOPropertyId id) : base(id) {
		}

		#endregion

		#region Public Members

		/// <summary>
		///		Значение, представляющее пустое значение свойства.
		///	</summary>
		public static BOPropertyValue<TValue> EmptyValue {
			get { return BOPropertyValue<TValue>.Empty; }
		}

		/// <summary>
		///		Значение, представляющее отстутствующее значении свойства.
		///	</summary>
		public static BOPropertyValue<TValue> MissingValue {
			get { return BOPropertyValue<TValue>.Missing; }
		}

		/// <summary>
		///		Значение, представляющее любое значение свойства.
		///	</summary>
		public static BOPropertyValue<TValue> AnyValue {
			get { return BOPropertyValue<TValue>.Any; }
		}

		/// <summary>
		///		Получает значение свойства бизнес-объекта.
		///	</summary>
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
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			Получение значения недопустимо в данном контексте.
		///		</para>
		///	</exception>
		/// <returns>
		///		Значение свойства.
		///	</returns>
		public TValue GetValue(TObject component) {
			return GetPropertyValue(component).Value;
		}

		/// <summary>
		///		Устанавливает значение свойства бизнес-объекта.
		///	</summary>
		/// <param name="component">
		///		Владелец свойства.
		///	</param>
		/// <param name="value">
		///		Устанавливаемое значение свойства.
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
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			Установка значения недопустима в данном контексте.
		///		</para>
		///	</exception>
		public void SetValue(TObject component, TValue value) {
			SetPropertyValue(component, value);
		}

		/// <summary>
		/// Converts the property's combined value and state into a filter value, so empty, missing
		/// and "any" states are carried over to the filter.
		/// </summary>
		public Nullable<FilterValue<TValue>> GetFilterValue(TObject component) {
			return GetPropertyValue(component).ToFilterValue();
		}

		/// <summary>
		/// The filter value is turned back into a property value and goes through the full set
		/// path, including validation and change notification.
		/// </summary>
		public void SetFilterValue(TObject component, Nullable<FilterValue<TValue>> value) {
			SetPropertyValue(component, BOPropertyValue.ToPropertyValue<TValue>(value));
		}

		/// <summary>
		///		Получает значение свойства, собирательное для значения и состояния свойства бизнес-объекта.
		///	</summary>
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
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			Получение значения недопустимо в данном контексте.
		///		</para>
		///	</exception>
		/// <returns>
		///		Значение свойства.
		///	</returns>
		public BOPropertyValue<TValue> GetPropertyValue(TObject component) {
			// The value is read inside the component's synchronization scope so the access check
			// and the read see the same state.
			using (OpenSynchronizationScope(component)) {
				EnsureCanGetValue(component);

				return RawGetPropertyValue(component);
			}
		}

		/// <summary>
		/// Descriptors that do not support an actual value fall back to the stored value. Both
		/// paths run the same access check.
		/// </summary>
		public BOPropertyValue<TValue> GetActualPropertyValue(TObject component) {
			if (!SupportsActualValue) {
				return GetPropertyValue(component);
			}
			using (OpenSynchronizationScope(component)) {
				EnsureCanGetValue(component);

				return CoreGetActualValue(component);
			}
		}

		/// <summary>
		///		Устанавливает значение, собирательное для значения и состояния свойства бизнес-объекта.
		///	</summary>
		/// <param name="component">
		///		Владелец свойства.
		///	</param>
		/// <param name="value">
		///		Устанавливаемое значение свойства.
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
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			Установка значения недопустима в данном контексте.
		///		</para>
		///	</exception>
		public void SetPropertyValue(TObject component, BOPropertyValue<TValue> value) {
			using (OpenSynchronizationScope(component)) {
				EnsureCanSetValue(component);

				RawSetPropertyValue(component, value);
			}
		}

		#endregion

		#region Protected Members

		/// <summary>
		/// By default this is a plain cast, so a boxed value of another type throws
		/// InvalidCastException. Subclasses override it to allow conversion.
		/// </summary>
		protected virtual TValue ConvertGenericValue(TObject component, object value) {
			return (TValue)value;
		}

		/// <summary>Adjusts the value before being set.</summary>
		/// <remarks>Override point to adjust the value, for example convert an empty-marked value
		/// to a true empty value. Common behaviors are defined at the BOValueTypePropertyDescriptor level.</remarks>
		protected virtual void PreProcessValue(TObject component, ref BOPropertyValue<TValue> value) { }

		/// <summary>
		///		Проверяет, является ли значение допустимым для установки.
		///	</summary>
		/// <param name="component">
		///		Владелец свойства.
		///	</param>
		/// <param name="value">
		///		Проверяемое значение.
		///	</param>
		/// <exception cref="BOPropertyException{T}">
		///		<para>
		///			<paramref name="component"/> не определяет данное свойство.
		///		</para>
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			<paramref name="value"/> не соответствует типу значения свойства.
		///		</para>
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			<paramref name="value"/> не соответствует требованиям свойства.
		///		</para>
		///		<para>
		///			-или-
		///		</para>
		///		<para>
		///			Установка значения недопустима в данном контексте.
		///		</para>
		///	</exception>
		protected virtual void EnsureValidValue(TObject component, BOPropertyValue<TValue> value) {
			// The "any" marker is only meaningful for filter value types. For ordinary properties
			// it is rejected as a type mismatch.
			if (value.IsAny && !IsFilterValueType) {
				throw new InvalidCastException();
			}
			// Empty values are rejected only when the property is required for this component.
			// Missing values pass here unless IsEmpty also covers them.
			if (value.IsEmpty && InternalIsRequired(component))
				throw BOPropertyExceptions.ValueRequired(component, this);
		}

		/// <summary>
		/// Returning true means value equality alone decides whether a set is a no-op. Override
		/// this to also compare attributes.
		/// </summary>
		protected virtual bool SupportedAttributesEquals(BOPropertyValueAttributeCollection x, BOPropertyValueAttributeCollection y) {
			return true;
		}

		protected virtual void OnSetValueRequest(TObject component, BOPropertyValue<TValue> value) { }

		#endregion

		#region Non-generic Implementation

		public sealed override Type ValueType {
			get { return typeof(TValue); }
		}

		public sealed override bool HasValue(TObject component) {
			// Any state other than empty counts as having a value, including the missing and "any"
			// markers, unless IsEmpty covers them.
			return !(GetPropertyValue(component).IsEmpty);
		}

		public sealed override void ClearValue(TObject component) {
			// Clearing stores the missing marker through the normal set path, so a required
			// property can reject it if the marker counts as empty.
			SetPropertyValue(component, BOPropertyValue<TValue>.Missing);
		}

		public sealed override object GetGenericValue(TObject component) {
			return GetPropertyValue(component).ToObject();
		}

		public sealed override object GetActualGenericValue(TObject component) {
			return GetActualPropertyValue(component).ToObject();
		}

		public sealed override void SetGenericValue(TObject component, object value) {
			using (OpenSynchronizationScope(component)) {
				EnsureCanSetValue(component);

				// The descriptor and component are passed as state, so the conversion lambda
				// captures nothing. ConvertGenericValue is applied only to concrete values, not to
				// the special markers.
				RawSetPropertyValue(component, BOPropertyValue.ToPropertyValue<TValue, Tuple<BOPropertyDescriptor<TObject, TValue>, TObject>>(
					value,
					Tuple.Create<BOPropertyDescriptor<TObject, TValue>, TObject>(this, component),
					(v, c) => c.Item1.ConvertGenericValue(c.Item2, v)
				));
			}
		}

		#endregion

		#region BOPropertyDescriptor Overrides

		public override BOPropertyDescriptor<TObject> GetBaseDescriptor() {
			return this;
		}

		protected sealed override BOPropertyDescriptor<TObject> CoreGetActualDescriptor(IComponentContext context) {
			return this;
		}

		protected sealed override BOPropertyDescriptor<TObject> CoreGetActualDescriptor(TObject component) {
			return base.CoreGetActualDescriptor(component);
		}

		#endregion

		#region IBOPropertyDescriptor<TValue> Members

		/// <summary>
		/// Interface calls resolve the component to the concrete TObject first. Failures there are
		/// reported by GetActualComponent before any access check runs.
		/// </summary>
		TValue IBOPropertyDescriptor<TValue>.GetValue(IBOComponent component) {
			return GetValue(GetActualComponent(component));
		}

		void IBOPropertyDescriptor<TValue>.SetValue(IBOComponent component, TValue value) {
			SetValue(GetActualComponent(component), value);
		}

		Nullable<FilterValue<TValue>> IBOPropertyDescriptor<TValue>.GetFilterValue(IBOComponent component) {
			return GetFilterValue(GetActualComponent(component));
		}

		void IBOPropertyDescriptor<TValue>.SetFilterValue(IBOComponent component, Nullable<FilterValue<TValue>> value) {
			SetFilterValue(GetActualComponent(component), value);
		}

		BOPropertyValue<TValue> IBOPropertyDescriptor<TValue>.GetPropertyValue(IBOComponent component) {
			return GetPropertyValue(GetActualComponent(component));
		}

		BOPropertyValue<TValue> IBOPropertyDescriptor<TValue>.GetActualPropertyValue(IBOComponent component) {
			return GetActualPropertyValue(GetActualComponent(component));
		}

		void IBOPropertyDescriptor<TValue>.SetPropertyValue(IBOComponent component, BOPropertyValue<TValue> value) {
			SetPropertyValue(GetActualComponent(component), value);
		}

		object IBOPropertyDescriptor<TValue>.GetGenericValue(IBOComponent component) {
			return GetPropertyValue(GetActualComponent(component)).ToObject();
		}

		object IBOPropertyDescriptor<TValue>.GetActualGenericValue(IBOComponent component) {
			return GetActualPropertyValue(GetActualComponent(component)).ToObject();
		}

		void IBOPropertyDescriptor<TValue>.SetGenericValue(IBOComponent component, object value) {
			SetGenericValue(GetActualComponent(component), value);
		}

		#endregion

		#region Private Members

		private void RawSetPropertyValue(TObject component, BOPropertyValue<TValue> value) {
			// Preprocessing runs before the equality check, so a value that rounds, substitutes or
			// converts to the current value counts as unchanged.
			PreProcessValue(component, ref value);

			// The current value is compared only when it is known to be loaded. If it is not
			// loaded, the set always proceeds.
			if (CoreDataFlags.None == DataAvailableFlags || component.Component.IsDataAvailable(DataAvailableFlags)) {
				BOPropertyValue<TValue> currentValue = RawGetPropertyValue(component);
				if (currentValue == value && SupportedAttributesEquals(currentValue.GetAttributes(), value.GetAttributes())) {
					// An unchanged value skips the permission check, validation, storage and
					// change notification, but subclasses are still told about the request.
					OnSetValueRequest(component, value);
					return;
				}
			}

			InternalDemandEditPermissions(component);

			// Validation follows the permission demand, so a caller without edit rights gets the
			// permission error, not a value error.
			EnsureValidValue(component, value);

			OnSetValueRequest(component, value);

			// The previous ContentChanging flag is saved and restored in finally so nested sets do
			// not clear an outer set's flag, even if CoreSetValue throws.
			bool wasChanging = component.Component.StateIs(StateFlags.ContentChanging);
			component.Component.SetStateFlags(StateFlags.ContentChanging, true);
			try {
				CoreSetValue(component, value);

				// Marks the data loaded after a successful store, so later sets can use the no-op
				// shortcut.
				if (CoreDataFlags.None != DataAvailableFlags) {
					component.Component.SetDataAvailable(DataAvailableFlags);
				}
			}
			finally {
				component.Component.SetStateFlags(StateFlags.ContentChanging, wasChanging);
			}
			// Rules are invalidated and change is signalled only after the flag is restored, and
			// only if storing succeeded.
			component.Component.InvalidateRules(Id);
			component.Component.ContentChanged();
		}

		private BOPropertyValue<TValue> RawGetPropertyValue(TObject component) {
			BOPropertyValue<TValue> value = CoreGetValue(component);
			// Every read passes through AdjustSourceValue, including the no-op comparison inside
			// RawSetPropertyValue.
			AdjustSourceValue(component, ref value);
			return value;
		}

		protected virtual void AdjustSourceValue(TObject component, ref BOPropertyValue<TValue> value) { }

		#endregion
	}
}
