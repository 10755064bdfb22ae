using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;

using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.ServiceModel
{
	/// <summary>
	/// A client's session on one data server. The session is opened for a data server and data
	/// model, logged on, and then carries the encoded server commands. Command, large-object and
	/// chat bodies travel as messages built by MessageHelper from DataEncoding streams.
	/// </summary>
	[ServiceContract(Namespace = ServiceNamespace.Value, SessionMode = SessionMode.Required, CallbackContract = typeof(IDataServerClient))]
	public interface IDataServerSession
	{
		[OperationContract(IsInitiating = true)]
		[FaultContract(typeof(DataServerFault))]
		void Open(string dataServerName, VALNOTEC.ProPricer.Data.DataModelType dataModelType);

		[OperationContract(IsTerminating = true)]
		void Close();

		[OperationContract]
		[FaultContract(typeof(DataServerFault))]
		LoginOptions GetLogonOptions();

		/// <summary>
		/// Regular logon: the first token of the exchange; the server asks for the next ones
		/// through IDataServerClient.LogonStep. Null when the credentials are rejected.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(DataServerFault))]
		SessionLogonInfo Logon(Stream token);

		/// <summary>
		/// Windows logon on a secure channel; the caller is the channel's Windows identity.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(DataServerFault))]
		SessionLogonInfo WinLogon(ClientRegistrationInfo clientInfo);

		[OperationContract(Action = MessageHelper.SendCommandAction, ReplyAction = "*")]
		[FaultContract(typeof(DataServerFault))]
		Message SendCommand(Message request);

		[OperationContract(Action = MessageHelper.PostCommandAction, IsOneWay = true)]
		void PostCommand(Message request);

		[OperationContract(ReplyAction = "*")]
		[FaultContract(typeof(DataServerFault))]
		Message GetLob(GetServerLobArgs args);

		[OperationContract(ReplyAction = "*")]
		[FaultContract(typeof(DataServerFault))]
		Message OpenChatSession();

		[OperationContract(Action = MessageHelper.SendChatMessageAction, IsOneWay = true)]
		void SendChatMessage(Message request);
	}

	/// <summary>
	/// The calls a data server makes back to its client.
	/// </summary>
	[ServiceContract(Namespace = ServiceNamespace.Value)]
	public interface IDataServerClient
	{
		[OperationContract]
		Stream LogonStep(Stream serverToken);

		/// <summary>
		/// Other sessions changed data the client may hold.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		System.Threading.Tasks.Task ModificationsAvailable();

		[OperationContract(Action = MessageHelper.GetClientLobAction, ReplyAction = MessageHelper.GetClientLobResultAction)]
		Message GetLob(GetClientLobArgs args);

		[OperationContract(Action = MessageHelper.ReceiveChatMessageAction, IsOneWay = true)]
		System.Threading.Tasks.Task ReceiveChatMessage(Message source);

		[OperationContract(IsOneWay = true)]
		System.Threading.Tasks.Task UpdateChatUserStatus(EntityId userId, ChatUserStatus status);
	}
}
