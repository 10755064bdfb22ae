/*
 * Unpacks a zip held in memory into ZipEntry objects. Entries whose names end in ".dat" come back
 * as decoded text, and every other entry comes back as raw bytes.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Zip
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public sealed class ZipStreamReader
    {
        public ZipEntry[] Read(byte[] zip)
        {
            var entries = new List<ZipEntry>();
            // The whole archive and every entry are held in memory at once.
            using (var stream = new MemoryStream(zip))
            {
                // A byte array that is not a valid zip makes the ZipArchive constructor throw.
                using (ZipArchive zipper = new ZipArchive(stream))
                {
                    foreach (ZipArchiveEntry entry in zipper.Entries)
                    {
                        using (var entryStream = entry.Open())
                        {
                            using (var destin = new MemoryStream())
                            {
                                // The full entry is copied before its name is checked, so both
                                // branches work from the same buffer.
                                entryStream.CopyTo(destin);
                                // The match is case-sensitive, so ".DAT" is read as binary. Name
                                // is only the last path segment, and folder entries arrive with an
                                // empty name.
                                if (entry.Name.EndsWith(".dat"))
                                {
                                    // Text is decoded with the platform's default encoding.
                                    entries.Add(new ZipEntry(entry.Name, Encoding.Default.GetString(destin.ToArray())));
                                    continue;
                                }

                                entries.Add(new ZipEntry(entry.Name, null, destin.ToArray()));
                            }
                        }
                    }
                }
            }

            return entries.ToArray();
        }
    }
}
