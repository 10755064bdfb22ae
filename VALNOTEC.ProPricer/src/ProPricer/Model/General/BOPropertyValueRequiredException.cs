/*
 * Value exception for a missing required value: Value is always null, the flag is false and the
 * message is fixed.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using VALNOTEC.ProPricer.Model.Core;

	public class BOPropertyValueRequiredException : BOPropertyValueException
	{
		internal BOPropertyValueRequiredException(IBOComponent component, IBOPropertyDescriptor property) : base(component, property, null, BOPropertyExceptionMessage.ValueRequired, null, false)
		{
		}
	}
}
