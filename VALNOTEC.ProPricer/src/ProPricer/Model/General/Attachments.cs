/*
 * Attachments are exposed as a live view over records held in the parent container's data buffer.
 * An Attachment keeps only its collection and its id. Each of its property reads and writes goes
 * back through the collection, which opens the parent's synchronization scope, fetches the buffer,
 * finds the record's current index by id and reads or changes it there. Changing operations also
 * call the parent's EnsureIsEditing inside that scope. A null buffer stands for no attachments:
 * reads treat it as empty, and Add creates it on the first insert.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;

    /// <summary>
    /// Collection facade over the parent's AttachmentCollectionBuffer. It holds no records itself,
    /// so every call sees the buffer as it stands at that moment.
    /// </summary>
    [DebuggerDisplay("Count = {Count}")]
    public sealed class AttachmentCollection : ICountedEnumerable<Attachment>, ICountProvider
    {
        /// <summary>
        /// Container that owns the buffer, the synchronization scope, the editing check and the LOB
        /// manager used for attachment content.
        /// </summary>
        internal ICoreAttachmentContainer parent { get; private set; }

        internal AttachmentCollection(ICoreAttachmentContainer parent)
        {
            this.parent = parent;
        }

                public IAttachmentContainer Parent
        {
            get
            {
                return this.parent;
            }
        }

                public int Count
        {
            get
            {
                using (var scope = this.OpenSynchronizationScope())
                {
                    var buffer = this.GetBuffer();
                    // A null buffer means the collection has never held an attachment, so the
                    // count is zero.
                    return buffer != null ? buffer.Count : 0;
                }
            }
        }

                public Attachment this[int position]
        {
            get
            {
                using (var scope = this.OpenSynchronizationScope())
                {
                    var buffer = this.GetBuffer();
                    // With a null buffer every position is out of range. Otherwise valid positions
                    // run from 0 to Count - 1.
                    if (buffer == null || position < 0 || buffer.Count <= position)
                    {
                        throw new ArgumentOutOfRangeException("position");
                    }
                    // Each call returns a new handle. Handles compare by Id, so two handles for
                    // the same record are equal.
                    return new Attachment(this, buffer[position].Id);
                }
            }
        }

                /// <summary>
                /// Looks up an attachment by file name through the buffer's name index. Returns
                /// null when there is no buffer or no record has that name.
                /// </summary>
                public Attachment Find(string fileName)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                var buffer = this.GetBuffer();
                if (buffer != null)
                {
                    var position = buffer.IndexOf(fileName);
                    if (0 <= position)
                    {
                        return new Attachment(this, buffer[position].Id);
                    }
                }
            }
            return null;
        }

                /// <summary>
                /// Because the using block sits inside an iterator, the synchronization scope stays
                /// open across every yield. It is released only when enumeration finishes or the
                /// enumerator is disposed, which foreach does.
                /// </summary>
                public IEnumerator<Attachment> GetEnumerator()
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                var buffer = this.GetBuffer();
                if (buffer == null)
                {
                    yield break;
                }
                foreach (var item in buffer.items)
                {
                    yield return new Attachment(this, item.Id);
                }
            }
        }

                IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

                /// <summary>
                /// The position may equal Count, which appends. With 3 attachments, positions 0 to
                /// 3 are accepted and 4 throws. Null arguments are rejected before the scope is
                /// opened. The other checks run inside it, after EnsureIsEditing.
                /// </summary>
                public Attachment Add(int position, string fileName, bool printable, Stream content)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsEditing();
                var buffer = this.GetBuffer();
                if (position < 0 || (buffer != null ? buffer.Count : 0) < position)
                {
                    throw new ArgumentOutOfRangeException("position");
                }
                if (fileName == string.Empty)
                {
                    throw new ArgumentException("Cannot be empty.", "fileName");
                }
                // File names must be unique within the collection, which is also what lets Find
                // return a single match.
                if (buffer != null && 0 <= buffer.IndexOf(fileName))
                {
                    throw new DuplicateKeyException("fileName");
                }
                // The buffer is created lazily and stored on the parent, so later calls through
                // GetBuffer see it.
                if (buffer == null)
                {
                    this.parent.DataBuffer = buffer = new AttachmentCollectionBuffer();
                }
                // The content stream is handed to the parent's LOB manager before the record is
                // inserted. The record keeps only the returned handle.
                var item = new AttachmentBuffer
                {
                    Id = EntityId.NewId(),
                    FileName = fileName,
                    Printable = printable,
                    LobHandle = this.parent.GetLobManager().Create(content),
                };
                buffer.items.Insert(position, item);
                return new Attachment(this, item.Id);
            }
        }

                /// <summary>
                /// The provider must map the attachments one-to-one onto positions 0 to Count - 1.
                /// For records A, B and C with results 2, 0 and 1, the new order is B, C, A. An
                /// out-of-range or repeated position throws InvalidOperationException.
                /// </summary>
                public void UpdateOrder(Func<Attachment, int> provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsEditing();
                var buffer = this.GetBuffer();
                if (buffer == null || buffer.Count == 0)
                {
                    return;
                }
                // New positions go into a separate array and replace the items only at the end. If
                // the provider or a check throws partway, the existing order is left untouched.
                var exchange = new AttachmentBuffer[buffer.Count];
                for (int index = 0; index < exchange.Length; index++)
                {
                    var position = provider(new Attachment(this, buffer[index].Id));
                    // A filled slot has a non-null FileName, because Add rejects null names. So a
                    // position handed out twice is caught here.
                    if (position < 0 || exchange.Length <= position || exchange[position].FileName != null)
                    {
                        throw new InvalidOperationException();
                    }
                    exchange[position] = buffer[index];
                }
                buffer.items = new DequeBuffer<AttachmentBuffer>(exchange, true);
            }
        }

                /// <summary>
                /// The static helper receives the parent container and may replace the buffer
                /// variable. Whatever it leaves there is written back to the parent.
                /// </summary>
                public void Clear()
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsEditing();
                var buffer = this.parent.DataBuffer;
                AttachmentCollectionBuffer.Clear((IAttachmentContainer)this.parent, ref buffer);
                this.parent.DataBuffer = buffer;
            }
        }

                /// <summary>
                /// Throws InvalidOperationException through GetIndex if the record is already gone,
                /// for example deleted through another handle or removed by Clear.
                /// </summary>
                internal void Delete(Attachment item)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsEditing();
                var buffer = this.GetBuffer();
                var position = GetIndex(buffer, item.Id);
                buffer.Remove((IAttachmentContainer)this.parent, position);
            }
        }

                /// <summary>
                /// Looks the record up by id on every call, so the handle keeps working after other
                /// records are inserted, removed or reordered.
                /// </summary>
                internal string GetFileName(Attachment item)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                var buffer = this.GetBuffer();
                var position = GetIndex(buffer, item.Id);
                return buffer[position].FileName;
            }
        }

                /// <summary>
                /// Computed on every call, so the value changes after inserts before this record,
                /// deletions or UpdateOrder.
                /// </summary>
                internal int GetPosition(Attachment item)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                var buffer = this.GetBuffer();
                return GetIndex(buffer, item.Id);
            }
        }

                internal bool GetPrintable(Attachment item)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                var buffer = this.GetBuffer();
                var position = GetIndex(buffer, item.Id);
                return buffer[position].Printable;
            }
        }

                internal void SetPrintable(Attachment item, bool value)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsEditing();
                var buffer = this.GetBuffer();
                var position = GetIndex(buffer, item.Id);
                buffer.SetPrintable(position, value);
            }
        }

                /// <summary>
                /// Passes the parent container along with the index, because the record holds only
                /// a LOB handle and not the bytes themselves.
                /// </summary>
                internal Stream GetContent(Attachment item)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                var buffer = this.GetBuffer();
                var position = GetIndex(buffer, item.Id);
                return buffer.GetContent(this.parent, position);
            }
        }

                /// <summary>
                /// Replaces the stored content of the record at its current index, again passing
                /// the parent container with the index.
                /// </summary>
                internal void SetContent(Attachment item, Stream value)
        {
            using (var scope = this.OpenSynchronizationScope())
            {
                this.EnsureIsEditing();
                var buffer = this.GetBuffer();
                var position = GetIndex(buffer, item.Id);
                buffer.SetContent(this.parent, position, value);
            }
        }

        /// <summary>
        /// Shared check used by every changing operation. It runs inside the synchronization scope.
        /// </summary>
        private void EnsureIsEditing()
        {
            this.parent.EnsureIsEditing();
        }

        private Workspace.SynchronizationScope OpenSynchronizationScope()
        {
            return this.parent.OpenSynchronizationScope();
        }

        private AttachmentCollectionBuffer GetBuffer()
        {
            return this.parent.DataBuffer;
        }

        /// <summary>
        /// Maps an id to its current index. It throws InvalidOperationException when there is no
        /// buffer or no record has that id, for instance after the attachment was deleted.
        /// </summary>
        private static int GetIndex(AttachmentCollectionBuffer buffer, EntityId id)
        {
            if (buffer != null)
            {
                var index = buffer.IndexOf(id);
                if (0 <= index)
                {
                    return index;
                }
            }
            throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Lightweight handle to one attachment record. Its state lives in the collection's buffer, and
    /// each member forwards to the collection.
    /// </summary>
    [DebuggerDisplay("FileName = {FileName}")]
    public sealed class Attachment : IEquatable<Attachment>
    {
                internal Attachment(AttachmentCollection parent, EntityId id)
        {
            this.ParentCollection = parent;
            this.Id = id;
        }

                public IAttachmentContainer Parent
        {
            get
            {
                return this.ParentCollection.Parent;
            }
        }

               /// <summary>
               /// Collection the handle was created from. Every lookup goes through it.
               /// </summary>
               public AttachmentCollection ParentCollection { get; private set; }

               /// <summary>
               /// Identifier assigned with EntityId.NewId() in Add. It is the key for both lookups
               /// and equality.
               /// </summary>
               public EntityId Id { get; private set; }

                public string FileName
        {
            get
            {
                return this.ParentCollection.GetFileName(this);
            }
        }

                public int Position
        {
            get
            {
                return this.ParentCollection.GetPosition(this);
            }
        }

                public bool Printable
        {
            get
            {
                return this.ParentCollection.GetPrintable(this);
            }
            set
            {
                this.ParentCollection.SetPrintable(this, value);
            }
        }

                public void Delete()
        {
            this.ParentCollection.Delete(this);
        }

                public Stream GetContent()
        {
            return this.ParentCollection.GetContent(this);
        }

                /// <summary>
                /// Null is rejected here, before the collection opens its scope or checks editing.
                /// </summary>
                public void SetContent(Stream content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }
            this.ParentCollection.SetContent(this, content);
        }

                public override bool Equals(object obj)
        {
            return this.Equals(obj as Attachment);
        }

                /// <summary>
                /// Equality uses Id only. Two handles obtained separately for the same record
                /// compare equal.
                /// </summary>
                public bool Equals(Attachment other)
        {
            return (object)this == (object)other || ((object)other != null && this.Id == other.Id);
        }

                public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

                /// <summary>
                /// Null on either side is handled without calling a member on a null reference. Two
                /// nulls are equal.
                /// </summary>
                public static bool operator ==(Attachment x, Attachment y)
        {
            return (object)x != null ? x.Equals(y) : (object)y == null;
        }

                public static bool operator !=(Attachment x, Attachment y)
        {
            return !(x == y);
        }
    }
}
