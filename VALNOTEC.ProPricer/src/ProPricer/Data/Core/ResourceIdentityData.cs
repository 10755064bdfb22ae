/*
 * Stores a nullable id and a resource field container, with write and read methods in which
 * `CoreDataFlags` select which of the two parts are included.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    using System;

    [Serializable, DataContainer]
    internal struct ResourceIdentityData
    {
        [DataColumnName("ResourceId")]
        internal EntityId? Id;
        internal ResourceFieldDataContainer Fields;

        internal void WriteContent(DataUnitWriter writer)
        {
            WriteContent(writer, CoreDataFlags.Master | CoreDataFlags.ResourceFields);
        }

        /// <summary>
        /// The id is written first when the `Master` flag is set, and then the fields when the
        /// `ResourceFields` flag is set.
        /// </summary>
        internal void WriteContent(DataUnitWriter writer, CoreDataFlags dataFlags)
        {
            if ((dataFlags & CoreDataFlags.Master) != 0)
                writer.Write(Id);

            if ((dataFlags & CoreDataFlags.ResourceFields) != 0)
                writer.Write(Fields);
        }

        internal void ReadContent(DataUnitReader reader)
        {
            ReadContent(reader, CoreDataFlags.Master | CoreDataFlags.ResourceFields);
        }

        /// <summary>
        /// Must be called with the same flags that were used for writing, so that the same parts
        /// are read in the same order.
        /// </summary>
        internal void ReadContent(DataUnitReader reader, CoreDataFlags dataFlags)
        {
            if ((dataFlags & CoreDataFlags.Master) != 0)
                reader.Read(out Id);

            if ((dataFlags & CoreDataFlags.ResourceFields) != 0)
                reader.Read(out Fields);
        }
    }
}
