/*
 * Specializes memo-text property descriptors for comments by supplying the comments description
 * and a 4000-character maximum length through overrides the base class consults.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	/// <summary>
	/// Multi-line comments with normalized newlines, capped at 4000 characters.
	/// </summary>
	public abstract class BOCommentsPropertyDescriptor<TObject> : BOMemoTextPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BOCommentsPropertyDescriptor()
			: this(PropertyIds.Comments) { }

		/// <summary>
		/// Lets derived descriptors keep these comment rules under another property id; the
		/// parameterless constructor chains here with the standard comments id.
		/// </summary>
		internal BOCommentsPropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context) => BOPropertyDescription.Comments.Value;
		protected override int                         CoreGetMaxLength  (IComponentContext context) => 4000;
	}
}
