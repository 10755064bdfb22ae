using System;
using System.IO;
using System.ServiceModel.Channels;
using System.Xml;

namespace VALNOTEC.ProPricer.ServiceModel
{
	/// <summary>
	/// Wraps an encoded body stream in a message and reads it back. The body is one element
	/// holding the bytes in base64, which the binary encoder of the binding sends as raw bytes.
	/// </summary>
	public static class MessageHelper
	{
		public const string SendCommandAction = "SendCommand";
		public const string PostCommandAction = "PostCommand";
		public const string SendChatMessageAction = "SendChatMessage";
		public const string ReceiveChatMessageAction = "ReceiveChatMessage";
		public const string GetClientLobAction = "GetClientLob";
		public const string GetClientLobResultAction = "GetClientLobResult";

		private const string BodyElementName = "Data";

		public static Message CreateMessage(string action, Stream body)
		{
			return Message.CreateMessage(MessageVersion.Soap12WSAddressing10, action, new StreamBodyWriter(body));
		}

		public static Message ToMessage(Stream body, string action)
		{
			return CreateMessage(action, body);
		}

		/// <summary>
		/// The body bytes of a message made by CreateMessage, as a stream positioned at 0.
		/// </summary>
		public static Stream GetBodyStream(Message message)
		{
			using (XmlDictionaryReader reader = message.GetReaderAtBodyContents())
			{
				reader.ReadStartElement(BodyElementName, ServiceNamespace.Value);
				var result = new MemoryStream(reader.ReadContentAsBase64());
				return result;
			}
		}

		private sealed class StreamBodyWriter : BodyWriter
		{
			private readonly Stream body;

			public StreamBodyWriter(Stream body)
				: base(true)
			{
				this.body = body;
			}

			protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
			{
				writer.WriteStartElement(BodyElementName, ServiceNamespace.Value);
				var buffer = new byte[81920];
				int count;
				if (body.CanSeek)
					body.Position = 0;
				while ((count = body.Read(buffer, 0, buffer.Length)) > 0)
					writer.WriteBase64(buffer, 0, count);
				writer.WriteEndElement();
			}
		}
	}
}
