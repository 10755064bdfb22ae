/*
 * Holds a labor category's comments, optional effective date and links to a work schedule and a
 * resource class. The links are set through SetReferenceField.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class LaborCategoryDataBuffer : BOStandardDataBuffer
	{
		#region Fields

		internal string Comments;
		private WorkSchedule workSchedule;
		private ResourceClass resourceClass;
		internal TimeFrame? EffectiveDate;

		#endregion

		#region Constructor

		private LaborCategoryDataBuffer()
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

		internal ResourceClass ResourceClass
		{
			get
			{
				return resourceClass;
			}

			set
			{
				SetReferenceField(ref resourceClass, value);
			}
		}

		#endregion
	}
}
