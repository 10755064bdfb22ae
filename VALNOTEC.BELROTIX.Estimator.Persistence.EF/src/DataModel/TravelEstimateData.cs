/*
 * Places one travel item on one task, with a people count, days, an optional fee and an optional
 * curve, plus a byte-coded spread method with its amount. It repeats TaskData's schedule offset,
 * length and constraint, and per-period values, expense quantities and locks hang off it.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class TravelEstimateData
	{
		public Guid Id { get; set; }
		public Guid TravelId { get; set; }
		public Guid TaskId { get; set; }
		/// <summary>
		/// People is a short, so it holds at most 32767.
		/// </summary>
		public short People { get; set; }
		public double Days { get; set; }
		public double? Fee { get; set; }
		public Guid? CurveId { get; set; }
		public byte SpreadMethod { get; set; }
		public double SpreadAmount { get; set; }
		public int DurationOffset { get; set; }
		public int DurationLength { get; set; }
		public int DurationConstraint { get; set; }

		public TravelData Travel { get; set; }
		public TaskData Task { get; set; }
		public CurveData Curve { get; set; }

		public ICollection<TravelDiscreteValueData> DiscreteValues { get; set; }
		public ICollection<TravelEstimateExpenseData> Expenses { get; set; }
		public ICollection<TravelEstimateLockObjectData> Locks { get; set; }
	}
}
