/*
 * Serializes company information: the named-entity base content, then the short Id, then the
 * location, which serializes itself inline.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class CompanyInfoData : NamedEntityData
	{
		internal Int16 Id;
		internal LocationInfoData Location;

		internal CompanyInfoData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );

			writer.Write( Id );
			// Location writes its own fields here, so ReadContent must read it right after Id.
			Location.WriteContent( writer );
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );

			reader.Read( out Id );
			Location.ReadContent( reader );
		}

		#endregion
	}
}
