/*
 * Records a user's permission set on a proposal. The proposal id, the user id and the permissions
 * follow the base content in that order, and ReadContent consumes them identically.
 */
using System;

using VALNOTEC.Core.IO;

using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class ProposalPermissionInfoData : CoreEntityData
	{
		[DataScope( DataScope.Create | DataScope.Read )]
		internal EntityId ProposalId;
		[DataScope( DataScope.Create | DataScope.Read )]
		internal EntityId UserId;
		/// <summary>
		/// Stored under the column name Rights.
		/// </summary>
		[DataColumnName( "Rights" )]
		internal ProposalPermissionSet Permissions;

		internal ProposalPermissionInfoData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );
			writer.Write( ProposalId );
			writer.Write( UserId );
			// The permission set goes through DataUnitSerializer rather than writer.Write, and is
			// read back with the matching DataUnitSerializer.Read.
			DataUnitSerializer.Write( writer, Permissions );
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );
			reader.Read( out ProposalId );
			reader.Read( out UserId );
			DataUnitSerializer.Read( reader, out Permissions );
		}

		#endregion
	}
}
