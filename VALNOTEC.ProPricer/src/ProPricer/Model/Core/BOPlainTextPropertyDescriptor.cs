/*
 * Describes a plain-text property. Values are trimmed and their case changed before the base
 * processing runs. The length limit is 255 unless a subclass changes it. Subclasses such as the
 * name descriptor can call two helpers for name and character validation.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOPlainTextPropertyDescriptor<TObject> : BOTextPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		public sealed override TextFormatType FormatType { get { return TextFormatType.Plain; } }
		/// <summary>
		/// Not sealed, so a subclass may trim only one side or not at all; PreProcessValue reads
		/// this property for every value.
		/// </summary>
		public override    TextTrimming       Trimming   { get { return TextTrimming      .Both; } }

		internal BOPlainTextPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		/// <summary>
		/// Trimming comes before casing. For example, "  abc " with Both trimming and Upper case
		/// becomes "ABC". With the default TextCase.None the case is left alone.
		/// </summary>
		protected override void PreProcessValue(TObject component, ref BOPropertyValue<string> value)
		{
			if (value.HasValue)
				switch (Trimming)
				{
					case TextTrimming.Start: value.ConvertTo(value.Value.TrimStart()); break;
					case TextTrimming.End  : value.ConvertTo(value.Value.TrimEnd  ()); break;
					case TextTrimming.Both : value.ConvertTo(value.Value.Trim     ()); break;
				}

			// Each step tests HasValue on its own, because each step can replace the value.
			if (value.HasValue)
				switch (InternalGetCasing(component))
				{
					case TextCase.Upper: value.ConvertTo(value.Value.ToUpper()); break;
					case TextCase.Lower: value.ConvertTo(value.Value.ToLower()); break;
				}

			base.PreProcessValue(component, ref value);
		}

		/// <summary>
		/// This replaces the 2097152-character default of BOTextPropertyDescriptor.
		/// </summary>
		protected override int CoreGetMaxLength(IComponentContext context) => 255;

		/// <summary>
		/// Only throws when a value is present. An absent value is left to the required check.
		/// </summary>
		protected void EnsureValidName(TObject component, BOPropertyValue<string> value)
		{
			if (value.HasValue && !value.Value.IsValidName())
				throw BOPropertyExceptions.InvalidValue(component, this, value.Value, (string)BOPropertyExceptionMessage.InvalidName);
		}

		protected void EnsureValidChars(TObject component, BOPropertyValue<string> value)
		{
			if (value.HasValue && value.Value.HasInvalidChar())
				throw BOPropertyExceptions.InvalidValue(component, this, value.Value, (string)BOPropertyExceptionMessage.InvalidCharacterName);
		}
	}
}
