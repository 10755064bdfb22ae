/*
 * Moves material assignments, their associated costs and the container that bundles them for a
 * proposal through the DataUnit stream. Each entity writes its base content first, then only the
 * groups its data flags select: Master for the descriptive and numeric fields, CustomFields for
 * custom values. Nested assignment-info and spread parts receive the owner's flags so they can
 * pick their own subsets. Reader and writer walk the same fields in the same order, so the flags
 * in effect when reading must match those used when writing.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	/// <summary>
	/// Cost row tied to a material assignment, with its own amount, learning curve, spread and
	/// assignment info.
	/// </summary>
	[Serializable]
	public sealed class MaterialAssignmentAssociatedCostData : NamedEntityData
	{
		internal ResourceAssignmentInfoData ResourceAssignmentInfo;
		internal double Amount;
		internal LearningCurveAssignmentData LearningCurve;
		internal MaterialAssociatedCostFlag Flags;
		internal SpreadData Spread;

		internal MaterialAssignmentAssociatedCostData() { }

		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			// Without Master, Flags, Amount and LearningCurve are neither written nor read and
			// keep their default values on the reading side.
			if (this.GetDataFlags(CoreDataFlags.Master))
			{
				DataUnitSerializer.Write(writer, this.Flags);
				writer.Write(this.Amount);
				this.LearningCurve.WriteContent(writer);
			}
			
			// Assignment info and spread are written whether or not Master is set; each receives
			// the flags and decides itself what to emit.
			this.ResourceAssignmentInfo.WriteContent(writer, this.DataFlags);
			this.Spread.WriteContent(writer, this.dataFlags);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			if (this.GetDataFlags(CoreDataFlags.Master))
			{
				DataUnitSerializer.Read(reader, out this.Flags);
				reader.Read(out this.Amount);
				this.LearningCurve.ReadContent(reader);
			}
			
			this.ResourceAssignmentInfo.ReadContent(reader, this.DataFlags);
			this.Spread.ReadContent(reader, this.dataFlags);
		}
	}

    [Serializable]
    public sealed class MaterialAssignmentData : StandardEntityData
    {
        /// <summary>
        /// Nullable ids mark optional links; a null id is passed straight to the writer rather than
        /// skipped, so the stream position stays the same.
        /// </summary>
        internal EntityId? ParentMaterialId;
        internal EntityId? PrpProductId;
        internal EntityId? PrpTaskId;
        internal EntityId? MaterialId;
        internal DataContainer<DataRecord<CustomFieldData>> CustomFields;
        internal string PartName;
        internal string PartDesc;
        internal string PartNumber;
        internal ResourceAssignmentInfoData ResourceAssignmentInfo;
        internal string Comments;
        internal string UnitOfMeasure;
        internal SpreadData Spread;
        internal double? UnitCost;
        internal double? EscalationFactor;
        internal double? TargetFactor;
        internal double? VolumeFactor;
        internal string CostSource;
        internal EntityId? MatCostSourceId;
        internal string CostRule;
        internal EntityId? CostRuleId;
        internal double UnitQty;
        internal double ShipQty;
        internal double InventoryQty;
        internal double MfgYieldPercent;
        internal double DestructiveEvalQty;
        internal string Text1;
        internal string Text2;
        internal string Text3;
        internal string Text4;
        internal MaterialAssignmentFlags Flags;
        internal double? FromQty;
        internal double? ToQty;
        
        internal MaterialAssignmentData() { }

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);
            
            if (this.GetDataFlags(CoreDataFlags.CustomFields)) writer.Write(this.CustomFields);
            this.ResourceAssignmentInfo.WriteContent(writer, this.DataFlags);

            // The whole block below is written as one fixed sequence; adding a field means adding
            // it at the same position in ReadContent.
            if (this.GetDataFlags(CoreDataFlags.Master))
            {
                writer.Write(this.PrpProductId);
                writer.Write(this.PrpTaskId);
                writer.Write(this.MaterialId);
                writer.Write(this.PartName);
                writer.Write(this.PartDesc);
                writer.Write(this.PartNumber);
                writer.Write(this.Comments);
                writer.Write(this.UnitOfMeasure);
                writer.Write(this.UnitCost);
                writer.Write(this.EscalationFactor);
                writer.Write(this.TargetFactor);
                writer.Write(this.VolumeFactor);
                writer.Write(this.CostSource);
                writer.Write(this.MatCostSourceId);
                writer.Write(this.CostRule);
                writer.Write(this.CostRuleId);
                writer.Write(this.UnitQty);
                writer.Write(this.ShipQty);
                writer.Write(this.InventoryQty);
                writer.Write(this.MfgYieldPercent);
                writer.Write(this.DestructiveEvalQty);
                // Description comes from the base entity but is written inside the Master block,
                // between DestructiveEvalQty and Text1; ReadContent reads it back through
                // DataUnitSerializer at the same position.
                writer.Write(this.Description);
                writer.Write(this.Text1);
                writer.Write(this.Text2);
                writer.Write(this.Text3);
                writer.Write(this.Text4);
                // ParentMaterialId sits near the end of the sequence rather than next to the other
                // ids, and ReadContent mirrors that position.
                writer.Write(this.ParentMaterialId);
                DataUnitSerializer.Write(writer, this.Flags);
				// FromQty and ToQty are the last Master values, so they follow the Flags value in
				// the stream.
				writer.Write(this.FromQty);
        		writer.Write(this.ToQty);
            }

            // The spread is the last part written, after the optional Master block.
            this.Spread.WriteContent(writer, this.dataFlags);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            // Reading must take the same branches as writing; with CustomFields clear the
            // container stays unassigned.
            if (this.GetDataFlags(CoreDataFlags.CustomFields)) reader.Read(out this.CustomFields);
            this.ResourceAssignmentInfo.ReadContent(reader, this.DataFlags);

            if (this.GetDataFlags(CoreDataFlags.Master))
            {
                reader.Read(out this.PrpProductId);
                reader.Read(out this.PrpTaskId);
                reader.Read(out this.MaterialId);
                reader.Read(out this.PartName);
                reader.Read(out this.PartDesc);
                reader.Read(out this.PartNumber);
                reader.Read(out this.Comments);
                reader.Read(out this.UnitOfMeasure);
                reader.Read(out this.UnitCost);
                reader.Read(out this.EscalationFactor);
                reader.Read(out this.TargetFactor);
                reader.Read(out this.VolumeFactor);
                reader.Read(out this.CostSource);
                reader.Read(out this.MatCostSourceId);
                reader.Read(out this.CostRule);
                reader.Read(out this.CostRuleId);
                reader.Read(out this.UnitQty);
                reader.Read(out this.ShipQty);
                reader.Read(out this.InventoryQty);
                reader.Read(out this.MfgYieldPercent);
                reader.Read(out this.DestructiveEvalQty);
                // Description is read here, between DestructiveEvalQty and Text1, matching where
                // WriteContent placed it.
                DataUnitSerializer.Read(reader, out this.Description);
                reader.Read(out this.Text1);
                reader.Read(out this.Text2);
                reader.Read(out this.Text3);
                reader.Read(out this.Text4);
                reader.Read(out this.ParentMaterialId);
                DataUnitSerializer.Read(reader, out this.Flags);
				reader.Read(out this.FromQty);
        		reader.Read(out this.ToQty);
            }

            this.Spread.ReadContent(reader, this.dataFlags);
        }
    }
    
	/// <summary>
	/// Holds a proposal's material data as two containers: assignments wrapped in DataRecord and
	/// associated costs wrapped in DataRecord3.
	/// </summary>
	public sealed class ProposalMaterialContent : IDataUnit
	{
		internal DataContainer<DataRecord<MaterialAssignmentData>> Assignments;
		internal DataContainer<DataRecord3<MaterialAssignmentAssociatedCostData>> AssociatedCosts;

		/// <summary>
		/// Assignments are written before associated costs, and ReadContent reads them in that
		/// order; the container carries no flags of its own.
		/// </summary>
		public void WriteContent(DataUnitWriter writer)
		{
			writer.Write(this.Assignments);
			writer.Write(this.AssociatedCosts);
		}

		public void ReadContent(DataUnitReader reader)
		{
			reader.Read(out this.Assignments);
			reader.Read(out this.AssociatedCosts);
		}
	}


}
