/*
 * Packs ZipEntry objects into a zip archive in memory and returns its bytes. Entries with
 * non-empty Data are written as text; all others are written from their Content bytes.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Zip
{
    using System.IO;
    using System.IO.Compression;
    using System.Linq;

    public sealed class ZipStreamWriter
    {
        public byte[] Write(ZipEntry[] entries)
        {
            using (var stream = new MemoryStream())
            {
                // leaveOpen keeps the memory stream usable after the archive is disposed.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
                {
                    foreach(ZipEntry entry in entries)
                    {
                        // Empty Data counts as absent, so such an entry is written from Content
                        // instead.
                        if (!string.IsNullOrEmpty(entry.Data))
                        {
                            // StreamWriter encodes the text with its default encoding, UTF-8, and
                            // flushes when disposed.
                            using (var writer = new StreamWriter(zip.CreateEntry(entry.Name, CompressionLevel.Optimal).Open()))
                            {
                                // Data is written verbatim.
                                writer.Write(entry.Data);
                            }
                        }
                        else
                        {
                            ZipArchiveEntry dest = zip.CreateEntry(entry.Name, CompressionLevel.Optimal);
                            var source = new MemoryStream(entry.Content ?? new byte[0]);
                            using (BinaryWriter writer = new BinaryWriter(dest.Open()))
                            {
                                // A null Content is written as an empty entry.
                                writer.Write(entry.Content ?? new byte[0]);
                            }
                        }
                    }
                }

                // The archive is disposed before this line, which writes its central directory, so
                // the returned bytes form a complete zip.
                return stream.ToArray();
            }
        }
    }
}
