/*
 * Holds one archive entry, either as text (Data) or as raw bytes (Content).
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Zip
{
    public sealed class ZipEntry
    {
        /// <summary>
        /// Content defaults to null; text entries leave it unset.
        /// </summary>
        public ZipEntry(string name, string data, byte[] content = default)
        {
            Name = name;
            Data = data;
            Content = content;
        }

        public string Name { get; private set; }
        public string Data { get; private set; }
        public byte[] Content { get; private set; }
    }
}
