using System;

using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	/// <summary>
	///		Дескриптор свойства бизнес-объекта, представляющего значение-перечисление.
	///	</summary>
	/// <typeparam name="TObject">
	///		Тип объекта, к которому принадлежит свойство.
	///	</typeparam>
	/// <typeparam name="TValue">
	///		Тип значения свойства.
	///	</typeparam>
	public abstract class BOEnumPropertyDescriptor<TObject, TValue> : BOValueTypePropertyDescriptor<TObject, TValue>, IBOEnumPropertyDescriptor<TValue>
		where TObject : IBOComponent
		where TValue : struct {
		#region Static Fields

		protected static readonly Nullable<TValue> DefaultEmptySubstitute;

		#endregion

		#region Static Init

		/// <summary>
		/// This is computed once per closed generic type, because Enum reflection is costly.
		/// </summary>
		static BOEnumPropertyDescriptor() {
			DefaultEmptySubstitute = GetDefaultEmptySubstitute();
		}

		/// <summary>
		/// A default value that is not defined, or is named "Undefined", becomes the empty
		/// substitute, so zero is stored as empty. A defined default with any other name is a real
		/// value.
		/// </summary>
		private static Nullable<TValue> GetDefaultEmptySubstitute() {
			if (Enum.IsDefined(typeof(TValue), default(TValue)) &&
					Enum.GetName(typeof(TValue), default(TValue)) != "Undefined") {
				return null;
			}
			else {
				return default(TValue);
			}
		}

		#endregion

		#region Initialization

		internal BOEnumPropertyDescriptor(BOPropertyId id) : base(id) { }

		#endregion

		#region Public Members

		/// <summary>
		///		Определяет, поддерживается ли заданное значение.
		///	</summary>
		/// <param name="value">
		///		Проверяемое значение.
		///	</param>
		/// <returns>
		///		<c>true</c>, если <paramref name="value"/> поддерживается свойством, иначе <c>false</c>.
		///	</returns>
		public bool Supports(TValue value) {
			// The defined-member check runs first, so CoreSupports overrides only ever see
			// declared members.
			return IsDefined(value) && CoreSupports(value);
		}

		protected virtual bool CoreSupports(TValue value) {
			return true;
		}

		/// <summary>
		///		Определяет, поддерживается ли заданное значение в контексте <paramref name="component"/>.
		///	</summary>
		/// <param name="value">
		///		Проверяемое значение.
		///	</param>
		/// <param name="component">
		///		Компонент, относительно которого определено поддерживаемое значение.
		///	</param>
		/// <returns>
		///		<c>true</c>, если <paramref name="value"/> поддерживается свойством в контексте
		///		<paramref name="component"/>, иначе false.
		///	</returns>
		public bool Supports(TValue value, TObject component) {
			return Supports(value) && CoreSupports(value, component);
		}

		protected virtual bool CoreSupports(TValue value, TObject component) {
			return true;
		}

		#endregion

		#region Protected Members

		protected override Nullable<TValue> CoreGetEmptySubstitute() {
			return DefaultEmptySubstitute;
		}

		/// <summary>
		/// Enum properties are required by default, so an empty value, including a converted
		/// substitute, is rejected on set.
		/// </summary>
		protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) {
			return true;
		}

		protected sealed override TValue ConvertGenericValue(TObject component, object value) {
			// Enum.ToObject accepts boxed integral values of any width as well as the enum itself.
			// It does not check the result is a defined member; EnsureValidValue does that.
			return (TValue)Enum.ToObject(typeof(TValue), value);
		}

		protected override void EnsureValidValue(TObject component, BOPropertyValue<TValue> value) {
			base.EnsureValidValue(component, value);

			if (!value.HasValue) {
				return;
			}

			// A value that is not declared is a type-level mismatch. A declared but unsupported
			// value gets a "not in list" business error instead.
			if (!IsDefined(value.Value)) {
				throw new InvalidCastException();
			}

			if (!CoreSupports(value.Value) || !CoreSupports(value.Value, component)) {
				throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.InvalidValue_NotInList);
			}
		}

		protected virtual bool IsDefined(TValue value) {
			return Enum.IsDefined(ValueType, value);
		}

		#endregion

		#region IBOEnumPropertyDescriptor<TValue> Members

		bool IBOEnumPropertyDescriptor<TValue>.Supports(TValue value, IBOComponent component) {
			// A component that is not a TObject cannot give context, so only the context-free
			// check applies instead of failing.
			if (!(component is TObject)) {
				return Supports(value);
			}

			return Supports(value, GetActualComponent(component));
		}

		#endregion
	}
}
