using System;
using System.IO;

namespace VALNOTEC.Core.IO {
  /// <summary>
  /// Base class for raw binary encoder and decoder.
  /// </summary>
  public abstract class RawBinaryEncoder : IDisposable {

    protected Stream stream;
    private bool ownsStream;

    /// <summary>
    /// Values are copied to and from memory byte for byte, so the on-disk format is little-endian
    /// and any other byte order is refused.
    /// </summary>
    static RawBinaryEncoder() {
      if (!BitConverter.IsLittleEndian)
        throw new NotSupportedException("BigEndian systems are not supported.");
    }

    internal RawBinaryEncoder(Stream stream, bool takeOwnership) {
      if (stream == null) throw new ArgumentNullException("stream");
      this.stream = stream;
      this.ownsStream = takeOwnership;
    }

    /// <summary>
    /// Stream property.
    /// </summary>
    public Stream Stream { get { return stream; } }

    /// <summary>
    /// Returns whether the stream is opened.
    /// </summary>
    public bool IsOpen { get { return stream != null; } }

    /// <summary>
    /// Closes this instance.
    /// </summary>
    public void Close() {
      if (stream != null) {
        // Null is assigned even when the stream is not owned, so IsOpen reports false and Close
        // can be repeated.
        if (ownsStream) stream.Close();
        stream = null;
      }
    }

    void IDisposable.Dispose() {
      Close();
    }
  }
}
