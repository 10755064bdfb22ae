/*
 * Specializes plain-text property descriptors for descriptions by supplying the description text
 * and a 255-character maximum length through overrides the base class consults.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	/// <summary>
	/// Optional free-text description, plain and trimmed, capped at 255 characters.
	/// </summary>
	public abstract class BODescriptionPropertyDescriptor<TObject> : BOPlainTextPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BODescriptionPropertyDescriptor()
			: this(PropertyIds.Description) { }

		/// <summary>
		/// Lets derived descriptors keep these description rules under another property id; the
		/// parameterless constructor chains here with the standard description id.
		/// </summary>
		internal BODescriptionPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) => BOPropertyDescription.Description.Value;
		protected override int                         CoreGetMaxLength  (IComponentContext context) => 255;
	}
}
