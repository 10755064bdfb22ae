/*
 * Holds a task's type, period, burden, fee and estimate factors, workflow state, summary field
 * values, permission info and a resource numbering counter. After the base content, the sections
 * are written under Master, Master1, Master2, CustomFields, Detail1 and Master3 in that order.
 * ReadContent tests the same flags in the same order, because nothing written here marks where a
 * section starts. Within Master, the period is written only for tasks that are not summaries, so
 * Type must come before it.
 */
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class TaskData : StandardEntityData
    {
        #region Init

        internal TaskData()
        {
        }

        #endregion

        [DataColumnName("Category")]
        internal TaskType Type;
        internal PeriodData Period;
        internal EntityId? BurdenPoolId;
        internal Int16 BurdenMask;
        internal Int32 Quantity;

        internal Double? Fee;
        internal Double? TPEWorstCaseFactor;
        internal Double? TPEBestCaseFactor;

        internal LaborResDisplay LaborResDisplay;

        /// <summary>
        /// These four workflow fields share the Master1 flag and are serialized together as one
        /// block.
        /// </summary>
        [DataFlags(CoreDataFlags.Master1)]
        internal DateTime? WorkflowDueDate;
        [DataFlags(CoreDataFlags.Master1)]
        internal EntityId? WorkflowStepId;
        [DataFlags(CoreDataFlags.Master1)]
        internal Boolean WorkflowStepOverridden;
        [DataFlags(CoreDataFlags.Master1)]
        internal WorkflowBreakStatus WorkflowState;
        /// <summary>
        /// This sits under Master2, apart from the Master1 workflow fields, so either group can be
        /// present without the other.
        /// </summary>
        [DataFlags(CoreDataFlags.Master2)]
        internal DataContainer<EntityId> WorkflowRoleUsers;

        [DataFlags(CoreDataFlags.CustomFields)]
        internal DataContainer<DataRecord<SummaryFieldData>> SummaryFields;

        [DataFlags(CoreDataFlags.Detail1), DataScope(DataScope.Read)]
        internal TaskPermissionInfoData PermissionInfo;

        [DataFlags(CoreDataFlags.Master3)]
        internal Int32 ResourceAutoNumber;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Write(writer, this.Type);

                // Summary tasks carry no period in the stream.
                if (this.Type != TaskType.Summary)
                    this.Period.WriteContent(writer);

                writer.Write(this.BurdenPoolId);
                writer.Write(this.BurdenMask);
                writer.Write(this.Quantity);
                writer.Write(this.Fee);
                writer.Write(this.TPEWorstCaseFactor);
                writer.Write(this.TPEBestCaseFactor);

                DataUnitSerializer.Write(writer, this.LaborResDisplay);
            }

            if (this.dataFlags[CoreDataFlags.Master1])
            {
                writer.Write(this.WorkflowDueDate);
                writer.Write(this.WorkflowStepId);
                writer.Write(this.WorkflowStepOverridden);
                DataUnitSerializer.Write(writer, this.WorkflowState);
            }

            if (this.dataFlags[CoreDataFlags.Master2])
            {
                // The role user ids are written as a container of EntityId values.
                writer.Write(this.WorkflowRoleUsers);
            }

            if (this.dataFlags[CoreDataFlags.CustomFields])
                writer.Write(this.SummaryFields);

            // PermissionInfo goes through DataUnitSerializer rather than the writer directly,
            // matching the call in ReadContent.
            if (this.dataFlags[CoreDataFlags.Detail1])
                DataUnitSerializer.Write(writer, this.PermissionInfo);

            // Master3 is the last section; a section appended after it leaves the position of
            // every earlier section unchanged.
            if (this.dataFlags[CoreDataFlags.Master3])
                writer.Write(this.ResourceAutoNumber);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                DataUnitSerializer.Read(reader, out this.Type);

                // This tests the Type just read, so the branch matches the one taken when writing;
                // when a summary task is read, Period keeps its previous value.
                if (this.Type != TaskType.Summary)
                    this.Period.ReadContent(reader);

                reader.Read(out this.BurdenPoolId);
                reader.Read(out this.BurdenMask);
                reader.Read(out this.Quantity);
                reader.Read(out this.Fee);
                reader.Read(out this.TPEWorstCaseFactor);
                reader.Read(out this.TPEBestCaseFactor);

                DataUnitSerializer.Read(reader, out this.LaborResDisplay);
            }

            if (this.dataFlags[CoreDataFlags.Master1])
            {
                reader.Read(out this.WorkflowDueDate);
                reader.Read(out this.WorkflowStepId);
                reader.Read(out this.WorkflowStepOverridden);
                DataUnitSerializer.Read(reader, out this.WorkflowState);
            }

            if (this.dataFlags[CoreDataFlags.Master2])
            {
                reader.Read(out this.WorkflowRoleUsers);
            }

            if(this.dataFlags[CoreDataFlags.CustomFields])
                reader.Read(out this.SummaryFields);

            if (this.dataFlags[CoreDataFlags.Detail1])
                DataUnitSerializer.Read(reader, out this.PermissionInfo);

            if (this.dataFlags[CoreDataFlags.Master3])
                reader.Read(out this.ResourceAutoNumber);
        }
    }
}
