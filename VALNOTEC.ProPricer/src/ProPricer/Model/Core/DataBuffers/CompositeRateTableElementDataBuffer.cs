/*
 * Holds a composite rate table element's rate period. The nested BaseElement links one resource
 * with a numeric factor; the resource is assigned through SetReferenceField, behind accessors the
 * debugger steps over.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using System.Diagnostics;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed class CompositeRateTableElementDataBuffer : ResourceRateTableElementDataBuffer
	{
		internal RatePeriodDataBuffer RatePeriod;

		private CompositeRateTableElementDataBuffer() { }

		public sealed class BaseElement : BODataBuffer
		{
			private Resource resource;
			internal double Factor;

			internal Resource Resource
			{
				[DebuggerStepThrough]
				get => resource;
				[DebuggerStepThrough]
				set => this.SetReferenceField(ref resource, value);
			}

			internal BaseElement() { }
		}
	}
}
