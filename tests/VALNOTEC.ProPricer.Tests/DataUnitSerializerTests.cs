using System;
using System.IO;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using Xunit;

namespace VALNOTEC.ProPricer.Tests
{
    public class DataUnitSerializerTests
    {
        [Fact]
        public void BufferOfIdsReadsBackInOrderWithRepeats()
        {
            EntityId first = EntityId.NewId();
            EntityId second = EntityId.NewId();
            var ids = new DequeBuffer<EntityId>(new[] { first, second, first });
            var stream = new MemoryStream();

            ChatSessionData.WriteResponse(ids)(stream);
            DequeBuffer<EntityId> result = ChatSessionData.ReadResponse(new MemoryStream(stream.ToArray()));

            Assert.Equal(new[] { first, second, first }, result.ToArray());
        }

        [Fact]
        public void ServerFormOfChatMessageReadsBackEveryField()
        {
            var message = new ChatMessageData
            {
                FromUserId = EntityId.NewId(),
                Message = "estimate ready",
                TimeSent = new DateTime(2024, 3, 1, 9, 30, 0),
                ToUserId = null,
            };
            var stream = new MemoryStream();

            message.WriteServerRequest(stream);
            ChatMessageData result = ChatMessageData.ReadServerRequest(new MemoryStream(stream.ToArray()));

            Assert.Equal(message.FromUserId, result.FromUserId);
            Assert.Equal(message.Message, result.Message);
            Assert.Equal(message.TimeSent, result.TimeSent);
            Assert.Null(result.ToUserId);
        }
    }
}
