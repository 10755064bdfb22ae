using System;
using System.IO;

namespace VALNOTEC.Core.ServiceModel.Channels
{
    /// <summary>
    /// A stream that hands every call on to an inner stream; subclasses override what they
    /// watch or change.
    /// </summary>
    public abstract class DelegatingStream : Stream
    {
        private readonly Stream inner;

        protected DelegatingStream(Stream inner)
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

        protected override void Dispose(bool disposing)
        {
            if (disposing) { inner.Dispose(); }
            base.Dispose(disposing);
        }
    }
}
