/*
 * Describes a file attached to a task, together with the list that holds such files. An attachment
 * is created by its Factory but keeps public setters, so its file name, size and bytes can be
 * replaced later. The collection accepts prebuilt items and offers lookup by Id, membership checks
 * and enumeration. TaskInfo keeps one such collection for BOE attachments and one for SOW
 * attachments.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    /// <summary> Вложение задачи </summary>
    public sealed class TaskAttachmentInfo : BaseInfo
    {
        // methods
        private TaskAttachmentInfo(Guid id,
            string fileName,
            long? size,
            byte[] content)
            : base(id)
        {
            // Nothing is validated here, so each field may be null and Size need not equal the
            // content length.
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
            public static TaskAttachmentInfo Create(Guid id,
                string fileName,
                long? size,
                byte[] content)
            {
                return new TaskAttachmentInfo(id, fileName, size, content);
            }
        }
    }

    /// <summary> Коллекция вложений задач </summary>
    public sealed class TaskAttachmentInfoCollection:
        IEnumerable<TaskAttachmentInfo>
    {
        // fields
        private IList<TaskAttachmentInfo> items;

        // methods
        public TaskAttachmentInfoCollection()
        {
            items = new List<TaskAttachmentInfo>();
        }

        // properties
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public void Add(TaskAttachmentInfo item)
        {
            items.Add(item);
        }

        public TaskAttachmentInfo Find(Guid id)
        {
            // Returns the earliest added attachment with that Id, or null if none matches. Add
            // does not reject duplicates.
            return items.FirstOrDefault(p => p.Id == id);
        }

        public bool Contains(TaskAttachmentInfo info)
        {
            // Compares attachments with Equals rather than by Id.
            return items.Contains(info);
        }

        // IEnumerable methods
        public IEnumerator<TaskAttachmentInfo> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        // IEnumerable.IEnumerable methods
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Routes the non-generic enumerator through the generic one so both see the same list.
            return this.GetEnumerator();
        }
    }
}
