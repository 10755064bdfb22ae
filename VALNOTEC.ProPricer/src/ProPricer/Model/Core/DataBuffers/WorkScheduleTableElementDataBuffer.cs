/*
 * Holds one table element: a work schedule link, per-year hour figures keyed by TimeFrame and a
 * monthly amount buffer. Cloning copies both collections, so the clone's figures are independent.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class WorkScheduleTableElementDataBuffer : BODataBuffer
	{
		#region Fields

		private WorkSchedule workSchedule;
		internal MapBuffer<TimeFrame, AnnualInfo> Years = new MapBuffer<TimeFrame, AnnualInfo>(0);
		internal AmountBuffer Months = new AmountBuffer(0);
		#endregion

		#region Constructor

		private WorkScheduleTableElementDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal WorkSchedule WorkSchedule
		{
			get
			{
				return workSchedule;
			}

			set
			{
				SetReferenceField(ref workSchedule, value);
			}
		}

		#endregion

		#region Methods

		protected override void InitializeClone()
		{
			base.InitializeClone();

			Years = Years.Clone();
			Months = Months.Clone();
		}

		#endregion

		#region AnnualInfo (struct)

		/// <summary>
		/// Per-year hour figures; each one may be unset, and MonthlyInput marks a year entered
		/// month by month.
		/// </summary>
		public struct AnnualInfo
		{
			#region Fields

			internal double? HolidayHours;
			internal double? PtoHours;
			internal double? OtherHours;
			internal double? TotalHours;
			internal bool MonthlyInput;

			#endregion

			#region Constructor

			internal AnnualInfo(double? holidayHours = null, double? ptoHours = null, double? otherHours = null, double? totalHours = null)
			{
				HolidayHours = holidayHours;
				PtoHours = ptoHours;
				OtherHours = otherHours;
				TotalHours = totalHours;
				MonthlyInput = false;
			}

			#endregion

			#region Properties

			internal bool HasAnnualData
			{
				get
				{
					return HolidayHours.HasValue || PtoHours.HasValue || OtherHours.HasValue || TotalHours.HasValue;
				}
			}

			/// <summary>
			/// A year counts as empty only when none of the four figures is set and it is not
			/// marked for monthly input.
			/// </summary>
			internal bool IsEmpty
			{
				get
				{
					return !HasAnnualData && !MonthlyInput;
				}
			}

			/// <summary>
			/// Unset values count as zero and TotalHours is not included; for example, 80 holiday,
			/// no PTO and 16 other give 96.
			/// </summary>
			internal double NonProductiveHours
			{
				get
				{
					return HolidayHours.GetValueOrDefault() + PtoHours.GetValueOrDefault() + OtherHours.GetValueOrDefault();
				}
			}

			#endregion
		}

		#endregion
	}
}
