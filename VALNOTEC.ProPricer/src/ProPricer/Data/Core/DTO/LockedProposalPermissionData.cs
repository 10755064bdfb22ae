/*
 * Adds proposal and user ids to the inherited permission data and writes them after the base
 * content. ReadContent reads them back in the same order.
 */
using System;

using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core.DTO
{
	[Serializable]
	public sealed class LockedProposalPermissionData : PermissionInfoData
	{
		/// <summary>
		/// Both ids carry only the Create and Read scopes.
		/// </summary>
		[DataScope( DataScope.Create | DataScope.Read )]
		internal EntityId ProposalId;
		[DataScope( DataScope.Create | DataScope.Read )]
		internal EntityId UserId;

		internal LockedProposalPermissionData() { }

		#region IDataUnit Members

		protected override void WriteContent( DataUnitWriter writer )
		{
			base.WriteContent( writer );
			writer.Write( ProposalId );
			writer.Write( UserId );
		}

		protected override void ReadContent( DataUnitReader reader )
		{
			base.ReadContent( reader );
			reader.Read( out ProposalId );
			reader.Read( out UserId );
		}

		#endregion
	}
}
