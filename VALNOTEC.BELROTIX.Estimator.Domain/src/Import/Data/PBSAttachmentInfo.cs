/*
 * Represents a file attached to a PBS node, together with a list of such files. Unlike most import
 * records, an attachment keeps public setters, so its name, size and bytes can be changed after
 * the Factory creates it. The collection is filled with prebuilt items through Add and supports
 * lookup by Id, membership tests and enumeration.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Вложение ПБС </summary>
    public sealed class PBSAttachmentInfo : BaseInfo
    {
        // methods
        private PBSAttachmentInfo(Guid id,
            string fileName,
            long? size,
            byte[] content)
            : base(id)
        {
            // No field is validated, so file name, size and content may each be null. Size is not
            // checked against the content length.
            FileName = fileName;
            Size = size;
            Content = content;
        }

        // properties
        public string FileName { get; set; }
        public long? Size { get; set; }
        public byte[] Content { get; set; }

        // factory
        public static class Factory
        {
            // methods
            public static PBSAttachmentInfo Create(Guid id,
                string fileName,
                long? size,
                byte[] content)
            {
                return new PBSAttachmentInfo(id, fileName, size, content);
            }
        }
    }

    /// <summary> Коллекция вложений ПБС </summary>
    public sealed class PBSAttachmentInfoCollection:
        IEnumerable<PBSAttachmentInfo>
    {
        // fields
        private IList<PBSAttachmentInfo> items;

        // methods
        public PBSAttachmentInfoCollection()
        {
            items = new List<PBSAttachmentInfo>();
        }

        // properties
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public void Add(PBSAttachmentInfo item)
        {
            items.Add(item);
        }

        public PBSAttachmentInfo Find(Guid id)
        {
            // Returns the first attachment with the given Id, or null. Add does not reject
            // duplicate Ids.
            return items.FirstOrDefault(p => p.Id == id);
        }

        public bool Contains(PBSAttachmentInfo info)
        {
            // Membership uses the items' Equals comparison rather than an Id match as in Find.
            return items.Contains(info);
        }

        // IEnumerable methods
        public IEnumerator<PBSAttachmentInfo> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // IEnumerable.IEnumerable methods
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator delegates to the generic one, so both walk the same list
            // in insertion order.
            return this.GetEnumerator();
        }
    }
}
