/*
 * Serializes chat traffic over streams with DataUnitWriter and DataUnitReader. ChatSessionData
 * writes and reads a DequeBuffer of EntityId as a response. ChatMessageData writes and reads one
 * message in two layouts: the client layout omits FromUserId, and the server layout puts it first.
 * Each write must be paired with the read of the same layout, because fields come back in the
 * order they were written.
 */
using VALNOTEC.Core.Collections;
using System;
using System.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
  internal static class ChatSessionData
  {
    /// <summary>
    /// Writes nothing yet; result is captured and serialized only when the returned action is
    /// invoked with an output stream.
    /// </summary>
    internal static Action<Stream> WriteResponse(DequeBuffer<EntityId> result)
    {
      return output =>
      {
        using (var writer = new DataUnitWriter(output))
          writer.Write(result);
      };
    }
    internal static DequeBuffer<EntityId> ReadResponse(Stream input)
    {
      DequeBuffer<EntityId> result;
      using (var reader = new DataUnitReader(input))
        reader.Read(out result);
      return result;
    }
  }

  internal sealed class ChatMessageData
  {
    #region Fields
    public EntityId FromUserId;
    public string Message;
    public DateTime TimeSent;
    public EntityId? ToUserId;
    #endregion
    #region Methods    
    internal void WriteClientRequest(Stream output)
    {
      WriteRequest(output, true);
    }
    internal void WriteServerRequest(Stream output)
    {
      WriteRequest(output, false);
    }
    private void WriteRequest(Stream output, bool fromClient)
    {
      using (var writer = new DataUnitWriter(output))
      {
        if (!fromClient)
          writer.Write(FromUserId);
        writer.Write(Message);          // gets the message
        writer.Write(TimeSent);
        writer.Write(ToUserId);         // gets the UserID for the recipiuent of the message
      }
    }
    internal static ChatMessageData ReadClientRequest(Stream input)
    {
      return ReadRequest(input, true);
    }
    internal static ChatMessageData ReadServerRequest(Stream input)
    {
      return ReadRequest(input, false);
    }
    /// <summary>
    /// Fills a new instance in the order WriteRequest used; with fromClient true, FromUserId is not
    /// read and keeps its default.
    /// </summary>
    private static ChatMessageData ReadRequest(Stream input, bool fromClient)
    {
      using (var reader = new DataUnitReader(input))
      {
        var data = new ChatMessageData();
        if (!fromClient)
          reader.Read(out data.FromUserId);
        reader.Read(out data.Message);
        reader.Read(out data.TimeSent);
        reader.Read(out data.ToUserId);
        return data;
      }
    }
    #endregion
  }
}
