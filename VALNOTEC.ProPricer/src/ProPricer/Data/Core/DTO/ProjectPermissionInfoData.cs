/*
 * Links a project to a user. Both ids are written after the base content and read back in the same
 * order.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ProjectPermissionInfoData : CoreEntityData
	{
		[DataScope( DataScope.Create | DataScope.Read )]
		internal EntityId ProjectId;
		[DataScope( DataScope.Create | DataScope.Read )]
		internal EntityId UserId;

		internal ProjectPermissionInfoData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );
			// Written unconditionally: unlike the flag-gated records, this class does not check
			// dataFlags.
			writer.Write( ProjectId );
			writer.Write( UserId );
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );
			reader.Read( out ProjectId );
			reader.Read( out UserId );
		}

		#endregion
	}
}
