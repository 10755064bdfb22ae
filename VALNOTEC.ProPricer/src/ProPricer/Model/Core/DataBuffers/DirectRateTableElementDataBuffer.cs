/*
 * Holds the data of one direct rate by adding a rate band reference to the inherited rate element
 * fields, such as resource, currency and effective date.
 */
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="DirectRate" />
	/// business object.
	/// </summary>
	public sealed class DirectRateTableElementDataBuffer : ResourceRateTableElementDataBuffer
	{
		#region instance fields

		#region Reference fields

		private RateBand rateBand;

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Assignment is routed through SetReferenceField instead of a plain field write.
		/// </summary>
		internal RateBand RateBand
		{
			[DebuggerStepThrough]
			get { return this.rateBand; }
			[DebuggerStepThrough]
			set { this.SetReferenceField(ref this.rateBand, value); }
		}

		#endregion

		#region Constructors, Finalizer

		private DirectRateTableElementDataBuffer() { }

		#endregion
	}
}
