using System.IO;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data.Core
{
	/// <summary>
	/// The part of a data server session the data manager uses: commands, large objects and chat.
	/// </summary>
	internal interface IDataServerClientSession
	{
		void Execute(ServerCommand command);

		Stream GetStream(LobCategory category, EntityId id);

		DequeBuffer<EntityId> OpenChatSession();

		void SendChatMessage(ChatMessageData data);
	}
}
