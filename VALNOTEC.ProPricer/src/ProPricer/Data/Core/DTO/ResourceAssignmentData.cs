/*
 * Extends the base resource assignment data with a name, comments and a list of per-period cost
 * actuals, and defines CostActual as the element type for that list. Base content is written
 * first, then name and comments under Master, then the actuals under Detail1; reading follows the
 * same order. The DataDescriptorType attribute points to a descriptor nested in
 * ResourceAssignmentIdentityData.
 */
using System;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    [DataDescriptorType(typeof(ResourceAssignmentIdentityData.IncludeLaborFieldsDescriptor))]
    public sealed class ResourceAssignmentData : ResourceAssignmentBaseData
    {
        #region init

        internal ResourceAssignmentData()
        {
        }

        #endregion

        internal String Name;
        internal String Comments;

        /// <summary>
        /// This maps to the column named Actuals. It is serialized only when Detail1 is set;
        /// otherwise ReadContent leaves it untouched.
        /// </summary>
        [DataFlags(CoreDataFlags.Detail1)]
        [DataColumnName("Actuals")]
        internal DataContainer<CostActual> CostActuals;

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // Name and Comments share the Master flag and are written as a pair, with Name first.
            if (this.dataFlags[CoreDataFlags.Master])
            {
                writer.Write(this.Name);
                writer.Write(this.Comments);
            }

            if (this.dataFlags[CoreDataFlags.Detail1])
                writer.Write(this.CostActuals);
        }

        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (this.dataFlags[CoreDataFlags.Master])
            {
                reader.Read(out this.Name);
                reader.Read(out this.Comments);
            }

            if (this.dataFlags[CoreDataFlags.Detail1])
                reader.Read(out this.CostActuals);
        }
    }

    /// <summary>
    /// An element of CostActuals: an amount tied to a period date and a position. The three fields
    /// are serialized in that order, with no flags.
    /// </summary>
    [Serializable]
    internal struct CostActual : IDataUnit
    {
        internal DateTime Period;
        internal Int32 Position;
        internal Double Amount;

        internal CostActual(DateTime period, Int32 position, Double amount)
        {
            this.Period = period;
            this.Position = position;
            this.Amount = amount;
        }

        void IDataUnit.WriteContent(DataUnitWriter writer)
        {
            writer.Write(this.Period);
            writer.Write(this.Position);
            writer.Write(this.Amount);
        }

        void IDataUnit.ReadContent(DataUnitReader reader)
        {
            reader.Read(out this.Period);
            reader.Read(out this.Position);
            reader.Read(out this.Amount);
        }
    }
}
