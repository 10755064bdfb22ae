/*
 * Property exception that also keeps the rejected value and a flag marking the failure as related
 * to the component. Both are set at construction and are read-only.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using VALNOTEC.ProPricer.Model.Core;
	using System;

	public class BOPropertyValueException : BOPropertyException
	{
		public BOPropertyValueException(IBOComponent component, IBOPropertyDescriptor property, object value, string message, Exception innerException = null, bool isComponentRelated = false) : base(component, property, message, innerException)
		{
			this.Value = value;
			this.IsComponentRelated = isComponentRelated;
		}

		public object Value
		{
			get;
		}

		public bool IsComponentRelated
		{
			get;
		}
	}
}
