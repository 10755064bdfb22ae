using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	/// <summary>
	/// Represents the data underlying a <see cref="Curve" /> business object.
	/// </summary>
	/// <threadsafety instance="false" />
	public sealed class CurveDataBuffer : BOStandardDataBuffer
	{
		#region instance fields

		/// <summary>
		/// Twelve weights, one for each index 0..11; GetLoadingCurveAmount in SpreadBuffer reads
		/// exactly these twelve.
		/// </summary>
		internal double[] Weights = new double[Curve.WeightCount];

		#endregion

		#region Constructors, Finalizer

		private CurveDataBuffer() { }

		#endregion

		#region instance methods (protected)

		protected override void InitializeClone()
		{
			base.InitializeClone();
			// A memberwise clone would share the array, so it is copied here.
			this.Weights = CloneHelper.CloneArray(this.Weights);
		}

		#endregion
	}
}
