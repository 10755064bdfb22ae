/*
 * Writes a text log to a file and deletes the file on close if nothing was written or if
 * discarding is forced. The constructor picks a free name when the requested file is held open
 * elsewhere. Write and WriteLine set the data flag. Close and Discard release the writer before
 * DiscardCore removes the file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace VALNOTEC.Core.IO {
  public sealed class LogFile : IDisposable {

    private string path;
    private TextWriter writer;
    private bool hasData;

    public LogFile(string path) {
      this.path = System.IO.Path.GetFullPath(path);
      // When the file is locked, a sibling name with a counter is used instead, so the new log
      // does not collide with a file another handle holds open.
      if (FileLocked(this.path)) this.path = CreateNewFileName(this.path);
      writer = File.CreateText(this.path);
    }

    public bool IsOpened { get { return writer != null; } }

    public bool HasData { get { return hasData; } }

    public string Path { get { return path; } }

    public LogFile Write(string text) {
      if (writer == null) throw new InvalidOperationException();
      // Null or empty text writes nothing and leaves HasData unchanged, so such calls alone still
      // let Close delete the file.
      if (!TextUtils.IsNullOrEmpty(text)) {
        writer.Write(text);
        hasData = true;
      }
      return this;
    }

    public LogFile WriteLine(string text = "") {
      if (writer == null) throw new InvalidOperationException();
      // An empty line still counts as data, so even a blank WriteLine keeps the file on Close.
      writer.WriteLine(text);
      hasData = true;
      return this;
    }

    public void Close(bool forceDiscard = false) {
      // The writer is closed first so its handle no longer holds the file when DiscardCore deletes
      // it.
      CloseCore();
      if (forceDiscard || !hasData) DiscardCore();
    }

    void IDisposable.Dispose() {
      Close(false);
    }

    public void Discard() {
      CloseCore();
      DiscardCore();
    }

    private void CloseCore() {
      if (writer == null) return;
      writer.Close();
      writer = null;
    }

    private void DiscardCore() {
      // Resetting the flag makes Show throw after a discard, and any delete error is swallowed.
      hasData = false;
      try {
        if (File.Exists(path)) File.Delete(path);
      } catch { }
    }

    public void Show() {
      if (!hasData) throw new InvalidOperationException();
      Show(path);
    }

    public static void Show(string path) {
      Process.Start(new ProcessStartInfo {
        UseShellExecute = true,
        FileName = path,
        Verb = "open",
      });
    }

    private static bool FileLocked(string path) {
      FileStream stream = null;
      try {
        // FileShare.None opening only succeeds when no other handle is open. An IOException means
        // locked, a missing file counts as unlocked, and other exceptions propagate.
        if (File.Exists(path)) stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        else return false;
      } catch (IOException) {
        return true;
      } finally {
        if (stream != null) stream.Close();
      }
      return false;
    }

    private static string CreateNewFileName(string path) {
      int n = 0;
      var name = System.IO.Path.GetFileNameWithoutExtension(path);
      var ext = System.IO.Path.GetExtension(path);
      var dir = System.IO.Path.GetDirectoryName(path) + '\\';
      // Counting from 1, "log.txt" becomes "log(1).txt", then "log(2).txt", until a name is
      // missing or can be opened exclusively.
      while (FileLocked(path)) {
        n++;
        path = dir + name + string.Format("({0})", n.ToString()) + ext;
      }
      return path;
    }
  }
}
