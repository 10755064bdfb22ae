/*
 * Holds one element of a band rate table. The element is either direct, carrying standard rates,
 * or composite, carrying composite rates, and Type picks which set is serialized. CurrencyId is
 * kept out of the column mapping and exposed through two properties that split it by rate type.
 * Master fields are gated by the Master flag, and composite details use Detail3.
 */
#region Using directives
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable, DataDescriptorType(typeof(Descriptor))]
	public sealed class BandRateTableElementData : CoreEntityData
	{
		/// <summary>
		/// Assigns Detail3 to the composite base elements member, which matches the Detail3 flag
		/// passed to CompositeRates in WriteContent and ReadContent.
		/// </summary>
		internal sealed class Descriptor : StandardRateDefinitionData.Descriptor<BandRateTableElement>
		{
			protected override CoreDataFlags? GetDataFlagsCore( System.Reflection.MemberInfo member )
			{
				if(member == CompositeRateDefinitionData.BaseElementsMember)
					return CoreDataFlags.Detail3;
				else
					return base.GetDataFlagsCore(member);
			}
		}

		[DataColumnName("BandType")]
		internal BandRateTableElementType Type;

		internal EntityId RateBandId;
		internal RateType RateType;
		/// <summary>
		/// Not a column itself; the two properties below carry its value to and from the columns.
		/// </summary>
		[DataColumn(false)]
		internal EntityId? CurrencyId;
		internal DateTime? EffectiveDate;
		internal StandardRateDefinitionData DirectRates;
		internal CompositeRateDefinitionData CompositeRates;

		/// <summary>
		/// For cost rates this property maps CurrencyId to the "CurrencyId" column and
		/// DefaultCurrencyId reads null. Otherwise the roles swap, so only one column ever holds
		/// the value. A setter whose rate type does not match ignores the value.
		/// </summary>
		[DataColumn(true), DataColumnName("CurrencyId")]
		private EntityId? RateCurrencyId
		{ 
			get { return RateType.IsCostRate() ? this.CurrencyId : null; }
			set { if(RateType.IsCostRate()) this.CurrencyId = value; }
		}

		[DataColumn(true)]
		private EntityId? DefaultCurrencyId
		{
			get { return RateType.IsCostRate() ? null : this.CurrencyId; }
			set { if(!RateType.IsCostRate()) this.CurrencyId = value; }
		}

		internal BandRateTableElementData()
			: base() { }

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			// Written before and outside the Master check, because ReadContent needs Type to
			// choose the direct or composite branch.
			DataUnitSerializer.Write(writer, this.Type);
			if(dataFlags[CoreDataFlags.Master])
			{
				writer.Write(RateBandId);
				DataUnitSerializer.Write(writer, RateType);
				writer.Write(CurrencyId);
				writer.Write(EffectiveDate);
			}
			// Any type other than Direct is treated as composite.
			if(Type == BandRateTableElementType.Direct)
			{
				this.DirectRates.WriteContent<BandRateTableElement>(writer, this.DataFlags);
			}
			else
			{
				this.CompositeRates.WriteContent(writer, this.DataFlags, CoreDataFlags.Detail3);
			}
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			DataUnitSerializer.Read(reader, out this.Type);
			if(dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.RateBandId);
				DataUnitSerializer.Read(reader, out this.RateType);
				reader.Read(out this.CurrencyId);
				reader.Read(out this.EffectiveDate);
			}
			if(Type == BandRateTableElementType.Direct)
			{
				this.DirectRates.ReadContent<BandRateTableElement>(reader, this.DataFlags);
			}
			else
			{
				this.CompositeRates.ReadContent(reader, this.DataFlags, CoreDataFlags.Detail3);
			}
		}
	}
}
