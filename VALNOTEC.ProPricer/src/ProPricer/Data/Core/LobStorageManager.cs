/*
 * Keeps large binary content in temporary files, each keyed by a random Guid and
 * reference-counted. Create copies a stream into a new file with a count of 1 and returns a
 * temporary LobHandle. AddRef and Release adjust the count, and the file is deleted when the count
 * reaches zero. Dispose deletes every file that is still tracked. All access to the lob set is
 * serialized through lobGate.
 */
using System;
using System.IO;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.Core.IO;

namespace VALNOTEC.ProPricer.Data.Core
{
    internal class LobStorageManager : IDisposable
    {
        /// <summary>
        /// Keyed by LobInfo.Handle, so a handle's Guid looks up its file record.
        /// </summary>
        private KeyedSetBuffer<Guid, LobInfo> lobs;
        private object lobGate = new object();

        // Initialization

        internal LobStorageManager()
        {
            this.lobs = new KeyedSetBuffer<Guid, LobInfo>(Mappers.Select<LobInfo, Guid>(info => info.Handle));
        }

        // Destruction

        void IDisposable.Dispose()
        {
            lock (this.lobGate)
            {
                // TryDelete swallows errors, so a locked or missing file does not stop the others
                // from being removed.
                foreach (LobInfo item in this.lobs)
                    TryDelete(item.FilePath);

                this.lobs.TrimToZero();
            }
        }

        // Creation

        public LobHandle Create(Stream source)
        {
            var item = new LobInfo();
            item.Handle = Guid.NewGuid();
            // The path is the temp directory plus the Guid text; GetTempPath ends with a
            // separator, so no extra one is needed.
            item.FilePath = Path.GetTempPath() + item.Handle.ToString();

            // CreateNew fails if the file already exists. FileShare.None blocks readers until the
            // copy is finished.
            var file = File.Open(item.FilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None);
            try { source.CopyTo(file); }
            catch { file.Close(); TryDelete(item.FilePath); throw; }
            file.Close();

            // The count starts at 1 for the caller, who owns that reference and must Release it.
            item.RefCount = 1;
            lock (this.lobGate) this.lobs.Add(item);
            return LobHandle.Temporary(item.Handle);
        }

        // Content management

        public Stream GetContent(LobHandle handle)
        {
            // Only local temporary handles have files here; any other kind throws.
            if (!handle.IsLocalTemporary) throw new InvalidOperationException();

            // The stream is opened under the lock but read after it is released. The caller owns
            // and disposes it, and the file can still be deleted by a Release from elsewhere.
            lock (this.lobGate) return OpenStream(this.lobs[handle.Value]);
        }

        // Reference counting

        public void AddRef(LobHandle handle)
        {
            // Non-temporary handles are not counted here, so AddRef and Release ignore them.
            if (!handle.IsLocalTemporary) return;

            lock (this.lobGate) ++this.lobs[handle.Value].RefCount;
        }

        public void Release(LobHandle handle)
        {
            if (!handle.IsLocalTemporary) return;

            lock (this.lobGate)
            {
                int index = this.lobs.IndexOf(handle.Value);
                // An unknown handle, for example one already released to zero, is ignored.
                if (index < 0) return;

                var item = this.lobs.GetAt(index);
                // For example, a count of 2 drops to 1 and the file is kept; the next Release
                // takes it to 0, removes the entry and deletes the file.
                if (--item.RefCount != 0) return;

                this.lobs.RemoveAt(index);
                TryDelete(item.FilePath);
            }
        }

        // File management

        private static bool TryDelete(string filePath)
        {
            try
            {
                File.Delete(filePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static FileStream OpenStream(LobInfo item)
        {
            // FileShare.Read lets several GetContent streams on the same lob be open together.
            return File.Open(item.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        // Nested types

        internal class LobInfo
        {
            public Guid Handle;
            public string FilePath;
            public int RefCount;
        }
    }
}
