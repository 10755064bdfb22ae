/*
 * Exception tied to one property of a component, carrying the property descriptor alongside the
 * component and message kept by BOException.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using VALNOTEC.ProPricer.Model.Core;
	using System;

	public class BOPropertyException : BOException
	{
		private IBOPropertyDescriptor property;

		/// <summary>
		/// When no message is given, the chain falls back to the generic invalid-value message and
		/// a null inner exception.
		/// </summary>
		internal BOPropertyException(IBOComponent component, IBOPropertyDescriptor property) : this(component, property, BOPropertyExceptionMessage.InvalidValue)
		{
		}

		internal BOPropertyException(IBOComponent component, IBOPropertyDescriptor property, string message) : this(component, property, message, (Exception) null)
		{
		}

		internal BOPropertyException(IBOComponent component, IBOPropertyDescriptor property, string message, Exception innerException) : base(component, message, innerException)
		{
			this.property = property;
		}

		public IBOPropertyDescriptor Property
		{
			get
			{
				return this.property;
			}
		}
	}
}
