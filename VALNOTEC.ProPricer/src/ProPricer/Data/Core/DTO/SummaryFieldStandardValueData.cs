/*
 * Holds one standard value for a summary field with a description. Both are written after the base
 * content on every pass, with no flag gating.
 */
#region Using directives
using System;
using VALNOTEC.Core.IO;
#endregion

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class SummaryFieldStandardValueData : CoreEntityData
	{
		/// <summary>
		/// The Value field maps to the "Name" column.
		/// </summary>
		[DataColumnName("Name")]
		internal string Value;
		internal string Description;

		internal SummaryFieldStandardValueData()
			: base() { }

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent(writer);
			writer.Write(this.Value);
			writer.Write(this.Description);
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent(reader);
			reader.Read(out this.Value);
			reader.Read(out this.Description);
		}
	}
}
