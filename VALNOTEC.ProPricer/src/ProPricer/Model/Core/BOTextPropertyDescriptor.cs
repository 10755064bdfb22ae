/*
 * Describes a text property with a format type, a trimming mode, a casing and a maximum length.
 * Each public getter first checks that the property is defined, then asks the internal getter,
 * which calls the overridable core method. The component overloads fall back to the component's
 * context unless a subclass overrides them. Values longer than the limit are refused when they are
 * validated.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOTextPropertyDescriptor<TObject> : BOPropertyDescriptor<TObject, string>, IBOTextPropertyDescriptor
		where TObject : IBOComponent
	{
		public abstract TextFormatType FormatType { get; }
		/// <summary>
		/// EnsureIsDefined runs first, so an undefined property fails before any casing or length
		/// is computed.
		/// </summary>
		public TextCase GetCasing(IComponentContext context) { EnsureIsDefined(context); return InternalGetCasing(context); }
		public TextCase GetCasing(TObject component) { EnsureIsDefined(component); return InternalGetCasing(component); }
		public int GetMaxLength(IComponentContext context) { EnsureIsDefined(context); return InternalGetMaxLength(context); }
		public int GetMaxLength(TObject component) { EnsureIsDefined(component); return InternalGetMaxLength(component); }
		public abstract TextTrimming Trimming { get; }

		internal BOTextPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		/// <summary>
		/// These skip the definedness check. PreProcessValue and EnsureValidValue call them for
		/// values being set.
		/// </summary>
		internal TextCase InternalGetCasing(IComponentContext context) => CoreGetCasing(context);
		internal TextCase InternalGetCasing(TObject component) => CoreGetCasing(component);
		internal int InternalGetMaxLength(IComponentContext context) => CoreGetMaxLength(context);
		internal int InternalGetMaxLength(TObject component) => CoreGetMaxLength(component);

		protected virtual TextCase    CoreGetCasing   (IComponentContext context) => TextCase.None;
		protected virtual TextCase    CoreGetCasing   (TObject           component) => CoreGetCasing   (component.GetContext());
		/// <summary>
		/// The default limit is 2097152 characters. Plain text lowers it to 255 and rich text
		/// raises it to int.MaxValue.
		/// </summary>
		protected virtual int CoreGetMaxLength(IComponentContext context) => 2097152;
		protected virtual int CoreGetMaxLength(TObject           component) => CoreGetMaxLength(component.GetContext());

		protected override void EnsureValidValue(TObject component, BOPropertyValue<string> value)
		{
			base.EnsureValidValue(component, value);
			if (value.HasValue)
			{
				// The limit comes from the component, so a subclass can vary it per component. For
				// example, with a limit of 255 a 256-character value throws, and the message is
				// formatted with 255.
				var maxLength = InternalGetMaxLength(component);
				if (value.Value.Length > maxLength)
					throw BOPropertyExceptions.InvalidValue(component, this, value.Value, ExceptionMessage.Format((string)BOPropertyExceptionMessage.ValueMaxLengthExceeded, maxLength));
			}
		}

		#region IBOTextPropertyDescriptor Members

		/// <summary>
		/// GetActualComponent turns the IBOComponent into TObject, then the public overload runs
		/// its definedness check as usual.
		/// </summary>
		TextCase IBOTextPropertyDescriptor.GetCasing(IBOComponent component) => GetCasing(GetActualComponent(component));

		int IBOTextPropertyDescriptor.GetMaxLength(IBOComponent component) => GetMaxLength(GetActualComponent(component));

		#endregion
	}
}
