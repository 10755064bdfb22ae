/*
 * Describes a required name property of up to 255 characters. If no id is given, PropertyIds.Name
 * is used. The case of the text is kept as typed. The value must pass the shared checks, the
 * name-format rule and the invalid-character rule.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BONamePropertyDescriptor<TObject> : BOPlainTextPropertyDescriptor<TObject>
		where TObject : IBOComponent
	{
		internal BONamePropertyDescriptor()
			: this(PropertyIds.Name) { }

		internal BONamePropertyDescriptor(BOPropertyId id)
			: base(id) { }

		protected override BOPropertyAttribute<string> CoreGetDescription     (IComponentContext context) => BOPropertyDescription.Id.Value;
		protected override BOPropertyAttribute<bool  > CoreIsRequired         (IComponentContext context) => true;
		protected override int                         CoreGetMaxLength       (IComponentContext context) => 255;
		protected override TextCase   CoreGetCasing          (IComponentContext context) => TextCase.None;

		/// <summary>
		/// The base checks run first, so a value longer than 255 characters fails with the
		/// max-length message before the name and character rules apply.
		/// </summary>
		protected override void EnsureValidValue(TObject component, BOPropertyValue<string> value)
		{
			base.EnsureValidValue(component, value);
			EnsureValidName      (component, value);
			EnsureValidChars(component, value);
		}
	}
}
