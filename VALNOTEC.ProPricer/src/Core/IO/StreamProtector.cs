using System;
using System.IO;

namespace VALNOTEC.Core.IO
{
    /// <summary>
    /// Keeps an inner stream open when the stream written through it is closed, so a crypto or
    /// compression stream can be disposed while its target stays readable.
    /// </summary>
    public sealed class StreamProtector : Stream
    {
        private readonly Stream inner;

        public StreamProtector(Stream inner)
        {
            if (inner == null) { throw new ArgumentNullException(nameof(inner)); }
            this.inner = inner;
        }

        public override bool CanRead => inner.CanRead;

        public override bool CanSeek => inner.CanSeek;

        public override bool CanWrite => inner.CanWrite;

        public override long Length => inner.Length;

        public override long Position
        {
            get { return inner.Position; }
            set { inner.Position = value; }
        }

        public override void Flush() => inner.Flush();

        public override int Read(byte[] buffer, int offset, int count) => inner.Read(buffer, offset, count);

        public override long Seek(long offset, SeekOrigin origin) => inner.Seek(offset, origin);

        public override void SetLength(long value) => inner.SetLength(value);

        public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);

        /// <summary>
        /// Flushes the inner stream and leaves it open.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) { inner.Flush(); }
            base.Dispose(disposing);
        }
    }
}
