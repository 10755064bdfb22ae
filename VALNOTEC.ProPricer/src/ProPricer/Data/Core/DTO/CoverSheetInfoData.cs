/*
 * Entity data holding a single large text value, which is stored after the base entity fields.
 */
using VALNOTEC.Core;
using System;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class CoverSheetInfoData : CoreEntityData
	{
		[Clob]
		internal string Data;

		internal CoverSheetInfoData()
		{
			// INTERNAL
		}

		#region Protected Methods

		/// <summary>
		/// Data goes after the base content, so ReadContent must read it at the same point in the
		/// stream.
		/// </summary>
		protected override void WriteContent(DataUnitWriter writer)
		{
			base.WriteContent(writer);

			writer.Write(Data);
		}

		protected override void ReadContent(DataUnitReader reader)
		{
			base.ReadContent(reader);

			reader.Read(out Data);
		}

		#endregion
	}
}
