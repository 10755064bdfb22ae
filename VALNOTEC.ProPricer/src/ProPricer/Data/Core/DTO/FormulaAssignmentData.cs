/*
 * Serializes a formula assignment. Under Master it writes the formula text and its double result
 * after the base entity content, and reads them back in that order.
 */
using VALNOTEC.Core.IO;
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
    [Serializable]
    public sealed class FormulaAssignmentData : StandardEntityData
    {
        /// <summary>
        /// Large text, stored in the Formula column.
        /// </summary>
        [Clob, DataColumnName("Formula")]
        internal String Text;
        internal Double Result;

        internal FormulaAssignmentData() { }

        /*
        * Content Interface.
        */

        protected override void WriteContent(DataUnitWriter writer)
        {
            base.WriteContent(writer);

            // With Master clear, nothing beyond the base content is written or read.
            if (GetDataFlags(CoreDataFlags.Master))
            {
                writer.Write(this.Text);
                writer.Write(this.Result);
            }
        }
        protected override void ReadContent(DataUnitReader reader)
        {
            base.ReadContent(reader);

            if (GetDataFlags(CoreDataFlags.Master))
            {
                reader.Read(out this.Text);
                reader.Read(out this.Result);
            }
        }
    }
}
