/*
 * Holds one band rate table element: its element type, rate band, rate type, currency, rate period
 * and optional effective date. The nested BaseElement pairs a rate band with a numeric factor. On
 * both classes, band and currency references are assigned through SetReferenceField rather than
 * directly.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class BandRateTableElementDataBuffer : BODataBuffer
	{
		internal BandRateTableElementType Type;
		private RateBand rateBand;
		internal RateType RateType;
		private Currency currency;
		internal RatePeriodDataBuffer RatePeriod;
		internal TimeFrame? EffectiveDate;

		internal RateBand RateBand
		{
			get => rateBand;
			set => this.SetReferenceField(ref rateBand, value);
		}

		internal Currency Currency
		{
			get => currency;
			set => this.SetReferenceField(ref currency, value);
		}

		internal BandRateTableElementDataBuffer() { }

		public sealed class BaseElement : BODataBuffer
		{
			private RateBand rateBand;
			internal double Factor;

			internal RateBand RateBand
			{
				get => rateBand;
				set => this.SetReferenceField(ref rateBand, value);
			}

			internal BaseElement() { }
		}
	}
}
