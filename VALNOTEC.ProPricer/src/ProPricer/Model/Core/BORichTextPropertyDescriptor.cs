/*
 * Describes a rich-text property. No trimming or case change is applied, and both casing overloads
 * are sealed. The length limit is int.MaxValue, so the base length check can never fail. Rich text
 * that RichTextUtils counts as empty is stored as an empty value.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BORichTextPropertyDescriptor<TObject> : BOTextPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		public sealed override TextFormatType FormatType => TextFormatType.Rich;

		public sealed override TextTrimming Trimming => TextTrimming.None;

		internal BORichTextPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected sealed override TextCase CoreGetCasing(IComponentContext context) => TextCase.None;

		protected sealed override TextCase CoreGetCasing(TObject component) => TextCase.None;

		protected override int CoreGetMaxLength(IComponentContext context) => int.MaxValue;

		/// <summary>
		/// Emptiness is settled before the base processing, so later steps see an empty value and
		/// not markup with no content.
		/// </summary>
		protected override void PreProcessValue(TObject component, ref BOPropertyValue<string> value)
		{
			if (value.HasValue && RichTextUtils.IsEmpty(value.Value))
				value.ConvertToEmpty();

			base.PreProcessValue(component, ref value);
		}
	}
}
