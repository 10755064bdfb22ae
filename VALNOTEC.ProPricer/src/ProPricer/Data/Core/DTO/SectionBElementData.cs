/*
 * Holds one Section B element: a value id, a contract type, comments, a quantity and a unit. All
 * fields are serialized without flag tests after the base content, the contract type through
 * DataUnitSerializer. ReadContent reads them back in the same order.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class SectionBElementData : CoreEntityData
	{
		internal EntityId ValueId;

		internal SectionBInfoContractType ContractType;

		internal string Comments;

		internal int Quantity;

		internal string Unit;

		internal SectionBElementData()
		{
		}

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);
			writer.Write(this.ValueId);
			DataUnitSerializer.Write(writer, this.ContractType);
			writer.Write(this.Comments);
			writer.Write(this.Quantity);
			writer.Write(this.Unit);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);
			reader.Read(out this.ValueId);
			DataUnitSerializer.Read(reader, out this.ContractType);
			reader.Read(out this.Comments);
			reader.Read(out this.Quantity);
			reader.Read(out this.Unit);
		}
	}
}
