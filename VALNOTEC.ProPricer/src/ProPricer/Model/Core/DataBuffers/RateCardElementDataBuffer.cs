/*
 * Holds one rate card line: a resource or labor category, a work schedule, a burden pool, a
 * description and an optional fee. Entity links are set through SetReferenceField.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class RateCardElementDataBuffer : BODataBuffer
	{
		#region Fields

		private Resource resouce;
		private LaborCategory laborCategory;
		private WorkSchedule workSchedule;
		private BurdenPool burdenPool;
		internal string Description;
		internal double? Fee;

		#endregion

		#region Constructor

		private RateCardElementDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal Resource Resource
		{
			get
			{
				return resouce;
			}

			set
			{
				SetReferenceField(ref resouce, value);
			}
		}

		internal LaborCategory LaborCategory
		{
			get
			{
				return laborCategory;
			}

			set
			{
				SetReferenceField(ref laborCategory, value);
			}
		}

		/// <summary>
		/// Returns the labor category when set, else the resource, and null when neither is set.
		/// </summary>
		internal General.IBaseResource Source
		{
			get
			{
				return (General.IBaseResource)LaborCategory ?? (General.IBaseResource)Resource;
			}
		}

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

		internal BurdenPool BurdenPool
		{
			get
			{
				return burdenPool;
			}

			set
			{
				SetReferenceField(ref burdenPool, value);
			}
		}

		#endregion
	}
}
