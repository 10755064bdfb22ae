/*
 * Writes a DequeBuffer of entity ids with ChatSessionData's response writer and reads it back,
 * checking the order and that a repeated id appears twice.
 */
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

            // WriteResponse returns a delegate, which is then applied to the stream.
            ChatSessionData.WriteResponse(ids)(stream);
            DequeBuffer<EntityId> result = ChatSessionData.ReadResponse(new MemoryStream(stream.ToArray()));

            Assert.Equal(new[] { first, second, first }, result.ToArray());
        }
    }
}
