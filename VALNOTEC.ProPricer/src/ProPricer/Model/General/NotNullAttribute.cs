using System;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// Marks a parameter that must not be null.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.ReturnValue, Inherited = false, AllowMultiple = false)]
	internal sealed class NotNullAttribute : Attribute
	{
	}
}
