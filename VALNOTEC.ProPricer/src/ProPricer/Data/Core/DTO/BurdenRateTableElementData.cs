/*
 * Holds one element of a burden rate table for a burden pool. It carries a dated rate for each
 * algorithm element position and yearly caps per algorithm element. The Master, Detail and Detail1
 * flags gate the pool and date, the rates and the caps respectively. ReadContent tests the same
 * flags in the same order.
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
	[Serializable]
	public sealed class BurdenRateTableElementData : CoreEntityData
	{
		/// <summary>
		/// One rate value for a given period and algorithm element position, stored in the Rate
		/// column.
		/// </summary>
		[Serializable]
		internal struct Rate : IDataUnit
		{
			internal DateTime Period;
			[DataColumnName("AlgorithmElementPosition")]
			internal short Position;
			[DataColumnName("Rate")]
			internal double Value;

			internal Rate( DateTime period, short position, double value )
			{
				Period = period;
				Position = position;
				Value = value;
			}

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write(Period);
				writer.Write(Position);
				writer.Write(Value);
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read(out Period);
				reader.Read(out Position);
				reader.Read(out Value);
			}
		}
		
		
		/// <summary>
		/// A cap value for one year and one algorithm element. AlgorithmElement is stored as a
		/// short, like Rate.Position.
		/// </summary>
		[Serializable]
		internal struct Cap : IDataUnit
		{
			internal int Year;
			internal short AlgorithmElement;
			internal double Value;

			internal Cap( int year, short algorithmElement, double value )
			{
				Year = year;
				AlgorithmElement = algorithmElement;
				Value = value;
			}

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write(Year);
				writer.Write(AlgorithmElement);
				writer.Write(Value);
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read(out Year);
				reader.Read(out AlgorithmElement);
				reader.Read(out Value);
			}
		}

		internal EntityId BurdenPoolId;
		internal DateTime? EffectiveDate;
		[DataFlags(CoreDataFlags.Detail)]
		internal DataContainer<Rate> Rates;
		/// <summary>
		/// Stored in the CapData column and serialized only under Detail1.
		/// </summary>
		[DataFlags(CoreDataFlags.Detail1), DataColumnName("CapData")]
		internal DataContainer<Cap> Caps;

		internal BurdenRateTableElementData()
			: base() { }

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			if(GetDataFlags(CoreDataFlags.Master))
			{
				writer.Write(BurdenPoolId);
				writer.Write(EffectiveDate);
			}
			// Rates and caps have separate flags, so either can be loaded without the other.
			if(GetDataFlags(CoreDataFlags.Detail))
			{
				writer.Write(Rates);
			}
			if(GetDataFlags(CoreDataFlags.Detail1))
			{
				writer.Write(Caps);
			}
		}
		
		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			if(GetDataFlags(CoreDataFlags.Master))
			{
				reader.Read(out BurdenPoolId);
				reader.Read(out EffectiveDate);
			}
			if(GetDataFlags(CoreDataFlags.Detail))
			{
				reader.Read(out Rates);
			}
			if(GetDataFlags(CoreDataFlags.Detail1))
			{
				reader.Read(out Caps);
			}
		}
	}
}
