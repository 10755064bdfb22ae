/*
 * Holds an asset table, a rate table defaulting to a yearly timescale. It stores interest and
 * land, building and equipment figures per period, plus per-burden-pool overrides of those
 * figures. Distributions and overrides are serialized only under the Detail1 and Detail2 flags,
 * after the base rate table content. PeriodData has no IDataUnit implementation, so each struct
 * writes its period inline. A private descriptor renames the period columns to StartPeriod and
 * EndPeriod for this table.
 */
#region Using directives
using System;
using System.Reflection;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class AssetTableData : RateTableData
	{
		internal const TimeUnit DefaultTimescale = TimeUnit.Year;

		[Serializable]
		public struct Distribution : IDataUnit
		{
			/// <summary>
			/// The custom descriptor replaces PeriodData's own StartDate and EndDate column names.
			/// </summary>
			[DataDescriptorType(typeof(PeriodDataDescriptor))]
			internal PeriodData Period;
			internal double InterestRate;
			/// <summary>
			/// Distribution values are nullable, unlike the required values in BurdenPoolOverride.
			/// </summary>
			internal double? Land;
			internal double? Building;
			internal double? Equipment;

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				Period.WriteContent(writer);
				writer.Write(InterestRate);
				writer.Write(Land);
				writer.Write(Building);
				writer.Write(Equipment);
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				// Calling ReadContent on the Period field changes it in place; this works because
				// Period is a field of this struct, not a copy.
				Period.ReadContent(reader);
				reader.Read(out InterestRate);
				reader.Read(out Land);
				reader.Read(out Building);
				reader.Read(out Equipment);
			}
		}

		[Serializable]
		public struct BurdenPoolOverride : IDataUnit
		{
			internal EntityId BurdenPoolId;
			[DataDescriptorType(typeof(PeriodDataDescriptor))]
			internal PeriodData Period;
			internal double Land;
			internal double Building;
			internal double Equipment;

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				// The pool id comes first, then the two period dates, then the three amounts.
				writer.Write(BurdenPoolId);
				Period.WriteContent(writer);
				writer.Write(Land);
				writer.Write(Building);
				writer.Write(Equipment);
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read(out BurdenPoolId);
				Period.ReadContent(reader);
				reader.Read(out Land);
				reader.Read(out Building);
				reader.Read(out Equipment);
			}
		}

		[DataFlags(CoreDataFlags.Detail1)]
		internal DataContainer<Distribution> Distributions;
		[DataFlags(CoreDataFlags.Detail2)]
		internal DataContainer<BurdenPoolOverride> BurdenPoolOverrides;

		internal AssetTableData()
			: base()
		{
			// This matches DefaultTimescale and overrides whatever the base constructor set.
			this.Timescale = TimeUnit.Year;
		}

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			if(GetDataFlags(CoreDataFlags.Detail1))
			{
				writer.Write(Distributions);
			}
			if(GetDataFlags(CoreDataFlags.Detail2))
			{
				writer.Write(BurdenPoolOverrides);
			}
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			if(GetDataFlags(CoreDataFlags.Detail1))
			{
				reader.Read(out Distributions);
			}
			if(GetDataFlags(CoreDataFlags.Detail2))
			{
				reader.Read(out BurdenPoolOverrides);
			}
		}

		/// <summary>
		/// Defines a custom descriptor for the <see cref="PeriodData"/> type.
		/// </summary>
		private sealed class PeriodDataDescriptor : DataDescriptor
		{
			/// <summary>
			/// Cached once, so each column name lookup only compares members against these two.
			/// </summary>
			private static readonly MemberInfo StartMember = Linq.Member((PeriodData data) => data.Start);
			private static readonly MemberInfo EndMember = Linq.Member((PeriodData data) => data.End);

			protected override string GetColumnNameCore( MemberInfo member )
			{
				if(member == StartMember) return "StartPeriod";
				if(member == EndMember) return "EndPeriod";
				// Any other member falls back to the default naming.
				return base.GetColumnNameCore(member);
			}
		}
	}
}
