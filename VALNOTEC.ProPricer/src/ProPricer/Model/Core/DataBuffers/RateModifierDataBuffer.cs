/*
 * Holds a rate modifier's optional algorithm element position, its action and value, and a
 * currency link set through SetReferenceField.
 */
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class RateModifierDataBuffer : BODataBuffer
	{
		#region Fields

		internal short? AlgoElementPosition;
		internal RateModifierAction Action;
		internal double Value;
		private Currency currency;

		#endregion

		#region Constructor

		internal RateModifierDataBuffer()
		{
		}

		#endregion

		#region Properties

		internal Currency Currency
		{
			get
			{
				return currency;
			}

			set
			{
				SetReferenceField(ref currency, value);
			}
		}

		#endregion
	}
}
