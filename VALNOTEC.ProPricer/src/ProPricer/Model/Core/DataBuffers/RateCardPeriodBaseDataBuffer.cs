namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	using VALNOTEC.Core.Collections;

	/// <summary> 
	///  Note: Properties/fields in RateCardPeriodDataBuffer cannot be set after this object has been cloned for linking.
	///  	Such alterations would need to occur on the RateCardPeriodBaseDataBuffer object (i.e., the base resource rate data).
	/// </summary>
	public sealed class RateCardPeriodBaseDataBuffer : BODataBuffer
	{
		#region Fields

		private Resource resource;

		internal Resource Resource
		{ 
			get { return this.resource; } 
			// Assigned through SetReferenceField rather than directly so the base buffer handles
			// reference assignment.
			set { this.SetReferenceField(ref this.resource, value); }
		}

		private BurdenPool burdenPool;

		internal BurdenPool BurdenPool
		{ 
			get { return this.burdenPool; } 
			set { this.SetReferenceField(ref this.burdenPool, value); }
		}

		internal double Weight;

		/// <summary> 
		///  Null values indicate periods for which no direct rate has been
		///  assigned or which precede the <see cref="ModelDataBuffer.StartDate"/>.
		/// </summary>
		internal double? DirectRate;

		internal MapBuffer<int, double> BurdenRates = new MapBuffer<int, double>(0);

		internal MapBuffer<int, double> BurdenCosts = new MapBuffer<int, double>(0);
		#endregion


		#region Methods
		/// <summary>
		/// Private, so instances come only from code inside this class, such as cloning.
		/// </summary>
		private RateCardPeriodBaseDataBuffer() { }

		#region Object Cloning
		/// <override/>
		protected override void InitializeClone()
		{
			base.InitializeClone();

			// The clone starts with the source's table references, so each table is replaced by
			// its own copy; without this, editing rates or costs on a copy would change the
			// original.
			this.BurdenRates = this.BurdenRates.Clone();
			this.BurdenCosts = this.BurdenCosts.Clone();
		}
		#endregion
		#endregion
	}
}
