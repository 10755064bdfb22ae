/*
 * Describes a pricing algorithm: its formula text, an optional compiled form, the positions of the
 * total lines, and the burden cost elements and COM definitions. Fields are grouped by data flags.
 * FolderId and OriginalName belong to Master, while the formula, positions and element lists
 * belong to Master1. WriteContent and ReadContent mirror each other group by group. Inside
 * Master1, the compiled formula and ManualEnhance are present only for the burden formula format.
 * MemberwiseClone gives AlgorithmChangeInfo a copy it can rename and refile.
 */
#region Using directives
using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	/// <summary>
	/// The class-level attribute names Master1 as a flag for this type.
	/// </summary>
	[Serializable, DataFlags(CoreDataFlags.Master1)]
	public sealed class AlgorithmData : StandardEntityData, IAccessTagTargetData
	{
		[Serializable]
		public struct BurdenCostElement : IDataUnit
		{
			/// <summary>
			/// The Code field maps to the "Name" column and the Name field maps to
			/// "BriefDescription", so the field names differ from the column names.
			/// </summary>
			[DataColumnName("Name")]
			internal string Code;
			[DataColumnName("BriefDescription")]
			internal string Name;
			internal string Description;
			internal BurdenCostElementType Type;
			internal bool Printable;

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write(Code);
				writer.Write(Name);
				writer.Write(Description);
				// Type goes through DataUnitSerializer rather than writer.Write, and ReadContent
				// uses the matching DataUnitSerializer.Read.
				DataUnitSerializer.Write(writer, Type);
				writer.Write(Printable);
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read(out Code);
				reader.Read(out Name);
				reader.Read(out Description);
				DataUnitSerializer.Read(reader, out Type);
				reader.Read(out Printable);
			}
		}
		[Serializable]
		public struct COMDefinition : IDataUnit
		{
			internal string Name;
			/// <summary>
			/// Stored as short, and read back with the same width.
			/// </summary>
			internal short BasePosition;
			internal short FactorPosition;

			void IDataUnit.WriteContent( DataUnitWriter writer )
			{
				writer.Write(Name);
				writer.Write(BasePosition);
				writer.Write(FactorPosition);
			}

			void IDataUnit.ReadContent( DataUnitReader reader )
			{
				reader.Read(out Name);
				reader.Read(out BasePosition);
				reader.Read(out FactorPosition);
			}
		}

		[DataFlags(CoreDataFlags.Master)]
		internal EntityId? FolderId;
		[DataFlags(CoreDataFlags.Master)]
		internal string OriginalName;

		/// <summary>
		/// These positions index into BurdenCostElements. Every total except price is nullable, so
		/// an algorithm may lack them, but TotalPricePosition is always set.
		/// </summary>
		internal short? TotalOverheadPosition;
		[DataColumnName("GATotalPosition")]
		internal short? TotalGAPosition;
		[DataColumnName("CostTotalPosition")]
		internal short? TotalCostPosition;
		[DataColumnName("FeeTotalPosition")]
		internal short? TotalFeePosition;
		[DataColumnName("CASTotalPosition")]
		internal short? TotalCASPosition;
		[DataColumnName("PriceTotalPosition")]
		internal short TotalPricePosition;
		[Clob]
		internal string Formula;
		internal AlgorithmFormatType Format;
		internal bool ManualEnhance;
		/// <summary>
		/// Filled in, written and read only when Format is BurdenFormula; for other formats it
		/// keeps whatever value it already had.
		/// </summary>
		internal short[] CompiledFormula;

		[DataFlags(CoreDataFlags.Master1)]
		internal DataContainer<BurdenCostElement> BurdenCostElements;
		[DataFlags(CoreDataFlags.Master1)]
		internal DataContainer<COMDefinition> COMDefinitions;

		internal AccessTagDataContainer AccessTags;
		ref AccessTagDataContainer IAccessTagTargetData.AccessTags { get { return ref this.AccessTags; } }

		internal AlgorithmData()
			: base() { }

		/// <summary>
		/// Hides object.MemberwiseClone with an internal, typed version. It is a shallow copy, so
		/// reference fields such as CompiledFormula stay shared with the source.
		/// </summary>
		internal AlgorithmData MemberwiseClone()
		{
			return base.MemberwiseClone() as AlgorithmData;
		}

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			if(this.dataFlags[CoreDataFlags.Master])
			{
				writer.Write(this.FolderId);
				writer.Write(this.OriginalName);
			}
			if(this.dataFlags[CoreDataFlags.Master1])
			{
				writer.Write(this.Formula);
				DataUnitSerializer.Write(writer, this.Format);
				// The reader tests the Format it has just read, so both sides agree on whether
				// these two fields are present.
				if(Format == AlgorithmFormatType.BurdenFormula)
				{
					writer.Write(this.CompiledFormula);
					writer.Write(this.ManualEnhance);
				}
				writer.Write(this.TotalOverheadPosition);
				writer.Write(this.TotalGAPosition);
				writer.Write(this.TotalCostPosition);
				writer.Write(this.TotalFeePosition);
				writer.Write(this.TotalCASPosition);
				// Written after the nullable positions, in the same order ReadContent uses.
				writer.Write(this.TotalPricePosition);
				writer.Write(this.BurdenCostElements);
				writer.Write(this.COMDefinitions);
			}
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			if(this.dataFlags[CoreDataFlags.Master])
			{
				reader.Read(out this.FolderId);
				reader.Read(out this.OriginalName);
			}
			if(this.dataFlags[CoreDataFlags.Master1])
			{
				reader.Read(out this.Formula);
				DataUnitSerializer.Read(reader, out this.Format);
				if(Format == AlgorithmFormatType.BurdenFormula)
				{
					reader.Read(out this.CompiledFormula);
					reader.Read(out this.ManualEnhance);
				}
				reader.Read(out this.TotalOverheadPosition);
				reader.Read(out this.TotalGAPosition);
				reader.Read(out this.TotalCostPosition);
				reader.Read(out this.TotalFeePosition);
				reader.Read(out this.TotalCASPosition);
				reader.Read(out this.TotalPricePosition);
				reader.Read(out this.BurdenCostElements);
				reader.Read(out this.COMDefinitions);
			}
		}
	}
}
