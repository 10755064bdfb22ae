/*
 * Property exception for a property that is undefined; the component is optional and is null when
 * omitted.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using VALNOTEC.ProPricer.Model.Core;

	public class BOPropertyUndefinedException : BOPropertyException
	{
		internal BOPropertyUndefinedException(IBOPropertyDescriptor property, IBOComponent component = null) : base(component, property, AssertionMessage.PropertyIsUndefined)
		{
		}
	}
}
