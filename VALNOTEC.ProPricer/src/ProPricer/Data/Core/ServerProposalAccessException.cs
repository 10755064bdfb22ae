/*
 * Carries the request type and an array of per-user conflict records describing user id, exclusive
 * access, and whether a proposal or library is open. It supports runtime serialization:
 * `GetObjectData` stores the request type as an `Int32` under "requestType" and the array under
 * "conflictInfo". The serialization constructor reads the same keys back, so the key names and the
 * integer cast must stay in step.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal struct ServerProposalAccessInfo
    {
        public readonly EntityId UserId;
        public readonly Boolean ExclusiveAccess;
        public readonly Boolean ProposalOpened;
        public readonly Boolean LibraryOpened;

        internal ServerProposalAccessInfo(EntityId userId, Boolean exclusiveAccess, Boolean proposalOpened, Boolean libraryOpened)
        {
            UserId = userId;
            ExclusiveAccess = exclusiveAccess;
            ProposalOpened = proposalOpened;
            LibraryOpened = libraryOpened;
        }
    }

    [Serializable]
    internal sealed class ServerProposalAccessException : Exception
    {
        internal readonly ProposalAccessRequestType RequestType;
        internal readonly ServerProposalAccessInfo[] ConflictInfo;

        internal ServerProposalAccessException(ProposalAccessRequestType requestType, ServerProposalAccessInfo[] conflictInfo)
        {
            RequestType = requestType;
            ConflictInfo = conflictInfo;
        }

        private ServerProposalAccessException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The request type travels as its integer value and is cast back here.
            RequestType = (ProposalAccessRequestType)info.GetInt32("requestType");
            ConflictInfo = (ServerProposalAccessInfo[])info.GetValue("conflictInfo", typeof(ServerProposalAccessInfo[]));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("requestType", (Int32)RequestType);
            info.AddValue("conflictInfo", ConflictInfo);
        }
    }
}
