/*
 * Carries one escalation rate table element: an optional effective date, a rate definition and
 * access tags. WriteContent and ReadContent first handle the base entity content. They then handle
 * the effective date only when the Master flag is set. Last come the rates, which receive the same
 * flags so they can choose their own parts.
 */
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model;
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	[DataDescriptorType(typeof(StandardRateDefinitionData.Descriptor<EscalationRateTableElement>))]
	public sealed class EscalationRateTableElementData : StandardEntityData, IAccessTagTargetData
	{
		internal DateTime? EffectiveDate;

		internal StandardRateDefinitionData Rates;

		internal AccessTagDataContainer AccessTags;

		/// <summary>
		/// Returns the field by reference, so callers change the stored container itself rather
		/// than a copy.
		/// </summary>
		ref AccessTagDataContainer IAccessTagTargetData.AccessTags
		{
			get
			{
				return ref this.AccessTags;
			}
		}

		internal EscalationRateTableElementData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			if (this.dataFlags[CoreDataFlags.Master])
			{
				writer.Write(this.EffectiveDate);
			}
			this.Rates.WriteContent<EscalationRateTableElement>(writer, base.DataFlags);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			// The reader must test the same flag as the writer; otherwise it would fall out of
			// step with the stream and misread the rates.
			if (this.dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.EffectiveDate);
			}
			this.Rates.ReadContent<EscalationRateTableElement>(reader, base.DataFlags);
		}
	}
}
