using System;
using System.Collections.Generic;

using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
	/// <summary>
	///		Дескриптор свойства бизнес-объекта, представляющего значимый тип данных.
	///	</summary>
	/// <typeparam name="TObject">
	///		Тип объекта, к которому принадлежит свойство.
	///	</typeparam>
	/// <typeparam name="TValue">
	///		Тип значения свойства.
	///	</typeparam>
	public abstract class BOValueTypePropertyDescriptor<TObject, TValue> : BOPropertyDescriptor<TObject, TValue>, IBOValueTypePropertyDescriptor<TValue>
		where TObject : IBOComponent
		where TValue : struct {
		#region Initialization

		internal BOValueTypePropertyDescriptor(BOPropertyId id)
			: base(id) {
		}

		#endregion

		#region Public Members

		/// <summary>
		///		Значение, используемое в качестве пустого значения свойства.
		///	</summary>
		/// <remarks>
		///		<para>
		///			Данное свойство позволяет определять пустое значение, отличное от <c>null</c> для конкретного
		///			свойства. В представлениях свойство, для которого в качестве пустого значения задано некоторое
		///			числовое значение или дата, шаблоны форматирования будут применены к нему, что, к примеру,
		///			позволит представить значение 0 в процентах в качестве тире - &lt;0.00%;&gt;&lt;-&gt;.
		///		</para>
		///	</remarks>
		public Nullable<TValue> EmptySubstitute {
			get { return CoreGetEmptySubstitute(); }
		}

		/// <summary>
		///		Определяет, является ли заданное значение исключением для пустого значения.
		///	</summary>
		/// <param name="value">
		///		Проверяемое значение.
		///	</param>
		/// <returns>
		///		<c>true</c>, если <paramref name="value"/> представляется как пустое, иначе <c>false</c>.
		///	</returns>
		public bool IsEmptySubstitute(TValue value) {
			// Read once so that an overriding CoreGetEmptySubstitute is called a single time per
			// check.
			Nullable<TValue> emptySubstitute = EmptySubstitute;
			return emptySubstitute.HasValue && EqualityComparer<TValue>.Default.Equals(emptySubstitute.Value, value);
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
		public Nullable<TValue> GetNullableValue(TObject component) {
			return BOPropertyValue.ToNullable<TValue>(GetPropertyValue(component));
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
		public void SetNullableValue(TObject component, Nullable<TValue> value) {
			SetPropertyValue(component, BOPropertyValue.ToPropertyValue<TValue>(value));
		}

		#endregion

		#region Protected Members

		/// <summary>
		/// After the base step, a concrete value equal to the substitute becomes empty. It can then
		/// fail a required check in EnsureValidValue.
		/// </summary>
		protected override void PreProcessValue(TObject component, ref BOPropertyValue<TValue> value) {
			base.PreProcessValue(component, ref value);

			if (value.HasValue && IsEmptySubstitute(value.Value)) {
				value.ConvertToEmpty();
			}
		}

		///  <summary>Retrieves a value, that is used as an empty value for a property.</summary>
		/// <remarks>
		/// 	<para>This option allows determining the special empty value other
		/// 		than <c>null</c> for a particular property.
		/// 		
		/// In the presentation layer this property allows applying format pattern for different
		/// 		empty values, for example, displaying 0% as "-".</para>
		/// </remarks>
		protected virtual Nullable<TValue> CoreGetEmptySubstitute() {
			// Null means no substitute, so every concrete value, including default(TValue), is
			// stored as a real value.
			return null;
		}

		#endregion

		#region IBOValueTypePropertyDescriptor<TValue> Members

		Nullable<TValue> IBOValueTypePropertyDescriptor<TValue>.GetNullableValue(IBOComponent component) {
			return GetNullableValue(GetActualComponent(component));
		}

		void IBOValueTypePropertyDescriptor<TValue>.SetNullableValue(IBOComponent component, Nullable<TValue> value) {
			SetNullableValue(GetActualComponent(component), value);
		}

		#endregion
	}
}
