/*
 * Round-trips values through CoreBinaryWriter and CoreBinaryReader over a MemoryStream, covering
 * primitives, decimals, dates, Guids, null and empty strings, nullable ints, arrays, long
 * multi-byte text and a stream cut short mid-string.
 */
using System;
using System.IO;
using VALNOTEC.Core.IO;
using Xunit;

namespace VALNOTEC.Core.Tests
{
    public class CoreBinaryTests
    {
        private static CoreBinaryReader WriteAndReopen(Action<CoreBinaryWriter> write)
        {
            var stream = new MemoryStream();
            var writer = new CoreBinaryWriter(stream, false);
            write(writer);
            // Flush before rewinding so any buffered bytes reach the stream before the reader
            // starts at position 0.
            writer.Flush();
            stream.Position = 0;
            return new CoreBinaryReader(stream);
        }

        [Fact]
        public void ValuesComeBackAsWritten()
        {
            var date = new DateTime(2024, 2, 29, 13, 45, 10, DateTimeKind.Utc);
            var id = Guid.NewGuid();
            var reader = WriteAndReopen(w =>
            {
                w.Write(true); w.Write((byte)7); w.Write((short)-300); w.Write(0); w.Write(123456);
                w.Write(-5000000000L); w.Write(1.5f); w.Write(-2.25); w.Write(12.345m);
                // A null string, an empty string and a null int? are written separately so the
                // reader must tell null from empty.
                w.Write(date); w.Write(id); w.Write((string)null); w.Write(""); w.Write((int?)null);
                w.Write(new[] { 1, -1, 0 });
            });

            Assert.True(reader.ReadBoolean());
            Assert.Equal(7, reader.ReadByte());
            Assert.Equal(-300, reader.ReadInt16());
            Assert.Equal(0, reader.ReadInt32());
            Assert.Equal(123456, reader.ReadInt32());
            Assert.Equal(-5000000000L, reader.ReadInt64());
            Assert.Equal(1.5f, reader.ReadSingle());
            Assert.Equal(-2.25, reader.ReadDouble());
            Assert.Equal(12.345m, reader.ReadDecimal());
            Assert.Equal(date, reader.ReadDateTime());
            Assert.Equal(id, reader.ReadGuid());
            Assert.Null(reader.ReadString());
            Assert.Equal("", reader.ReadString());
            Assert.Null(reader.ReadNInt32());
            int[] numbers;
            reader.Read(out numbers);
            Assert.Equal(new[] { 1, -1, 0 }, numbers);
            // Reading ends exactly at the stream's length, so no write left extra bytes that the
            // reads did not consume.
            Assert.Equal(reader.Stream.Length, reader.Stream.Position);
        }

        [Fact]
        public void StringsOfEveryCharacterWidthCrossChunks()
        {
            // One, two and three byte characters, long enough to span several 256-byte chunks.
            var text = string.Concat(System.Linq.Enumerable.Repeat("aé\u4E2D\uAC00\uFFFD", 120));
            // The trailing end string checks that reading the long string stops exactly where the
            // next value begins.
            var reader = WriteAndReopen(w => { w.Write(text); w.Write("end"); });

            Assert.Equal(text, reader.ReadString());
            Assert.Equal("end", reader.ReadString());
        }

        [Fact]
        public void TruncatedDataIsRefused()
        {
            var stream = new MemoryStream();
            var writer = new CoreBinaryWriter(stream, false);
            writer.Write(new string('x', 300));
            // The reader gets only the first 100 bytes written for a 300-character string, so it
            // runs out of data partway through.
            var reader = new CoreBinaryReader(new MemoryStream(stream.ToArray(), 0, 100));

            Assert.Throws<EndOfStreamException>(() => reader.ReadString());
        }
    }
}
