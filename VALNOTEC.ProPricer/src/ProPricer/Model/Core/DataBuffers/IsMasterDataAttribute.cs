using System;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Marks a data buffer member that belongs to the master data of its entity.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
	internal sealed class IsMasterDataAttribute : Attribute
	{
	}
}
