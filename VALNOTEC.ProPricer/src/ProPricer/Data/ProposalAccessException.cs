/*
 * Turns a server-side proposal access conflict into a client exception. Each server conflict
 * record becomes a ProposalAccessInfo whose user id is resolved to a User through the workspace's
 * user list.
 */
using System;

using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data
{
	public struct ProposalAccessInfo
	{
		public readonly User User;
		public readonly Boolean ExclusiveAccess;
		public readonly Boolean ProposalOpened;
		public readonly Boolean LibraryOpened;


		internal ProposalAccessInfo(ServerProposalAccessInfo source, Workspace context)
		{
			this.User = context.Users.Resolve(source.UserId);
			this.ExclusiveAccess = source.ExclusiveAccess;
			this.ProposalOpened = source.ProposalOpened;
			this.LibraryOpened = source.LibraryOpened;
		}
	}


	public sealed class ProposalAccessException : ProPricerException
	{
		public readonly ProposalAccessRequestType RequestType;

		public readonly ProposalAccessInfo[] ConflictInfo;


		internal ProposalAccessException(ServerProposalAccessException source, Workspace context) :
			base("Access denied.")
		{
			this.RequestType = source.RequestType;

			// One entry per server conflict record, in the same order; an empty server array gives
			// an empty array here.
			this.ConflictInfo = new ProposalAccessInfo[source.ConflictInfo.Length];

			for (int i = 0; i < this.ConflictInfo.Length; i++)
				this.ConflictInfo[i] = new ProposalAccessInfo(source.ConflictInfo[i], context);
		}
	}
}
