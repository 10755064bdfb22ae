/*
 * Describes a reference from a business object to another object of its own type, with the shared
 * parent description.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	public abstract class BOParentPropertyDescriptor<TObject> : BOReferencePropertyDescriptor<TObject, TObject> where TObject : IBusinessObject
	{
		internal BOParentPropertyDescriptor(BOPropertyId id) : base(id) { }

		protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
		{
			return BOPropertyDescription.Parent.Value;
		}
	}
}
