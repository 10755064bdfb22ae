/*
 * Holds a notes text and an attachment collection for an owner that implements
 * IAttachmentContainer. hasText records whether non-empty text exists even while the text itself
 * is not loaded. When reading from NotesWithAttachmentsData, the Master1 data flag marks loaded
 * text and Master2 marks loaded attachments. Attachment handling goes to static
 * AttachmentCollectionBuffer helpers that take the owner and the collection by ref.
 */
using System;

using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  public sealed class NotesWithAttachmentsDataBuffer : BODataBuffer
  {
    #region "Fields"
    
    string text;

    /// <summary>
    /// Can be true while text is empty, once UnloadContent has dropped loaded text.
    /// </summary>
    internal bool hasText;

    internal AttachmentCollectionBuffer Attachments;
    
    #endregion

    #region "Constructors"
    
    internal NotesWithAttachmentsDataBuffer()
    {
    }
    
    #endregion

    #region "Internal properties"
    
    internal bool HasText
    {
      get { return hasText; }
    }

    internal IAttachmentContainer Owner
    {
      get { return (IAttachmentContainer)base.Owner; }
    }

    internal string Text
    {
      get { return text; }
      set
      {
        // hasText follows the value assigned here: null or empty gives false.
        hasText = (!String.IsNullOrEmpty(value));

        SetContent(value);
      }
    }
    
    #endregion

    #region "Internal methods"
    
    internal override void Initialize(BusinessObject owner)
    {
      base.Initialize(owner);

      hasText = false;
      SetContent(null);
    }

    internal void SetContent(string value)
    {
      // Null is stored as an empty string, so Text does not return null.
      text = value ?? String.Empty;
    }

    internal void UpdateContent(NotesWithAttachmentsData source)
    {
      hasText = source.HasText;
      
      // Text is copied only when the source carries it (Master1); otherwise hasText is updated but
      // the current text is kept.
      if (source.dataFlags[CoreDataFlags.Master1])
      {    
        if (!hasText)
          SetContent(null);
        else
          SetContent(source.Text);
      }

      if (source.dataFlags[CoreDataFlags.Master2])
        AttachmentCollectionBuffer.UpdateContent(Owner, ref Attachments, source.Attachments);
    }
    
    internal void UnloadContent()
    {
      // Only loaded, non-empty text is unloaded. The flag is cleared so the text counts as not
      // loaded, while hasText stays true.
      if (HasText && dataFlags[CoreDataFlags.Master1])
      {
        SetDataFlags(CoreDataFlags.Master1, false);
        SetContent(null);
      }

      AttachmentCollectionBuffer.UnloadContent(Owner, ref Attachments);
    }
    
    internal void ClearContent()
    {
      hasText = false;
      SetContent(null);
      
      AttachmentCollectionBuffer.Clear(Owner, ref Attachments);
    }
    
    #endregion

    protected override void InitializeClone()
    {
      AttachmentCollectionBuffer.Clone(Owner, ref Attachments);
    }

    internal override void Dispose()
    {
      AttachmentCollectionBuffer.Dispose(Owner, ref Attachments);

      base.Dispose();
    }

    internal bool TextDataEquals(NotesWithAttachmentsDataBuffer other)
    {
      // Two buffers without text are equal on text. When both have text, equality needs matching
      // Master1 flags; the strings are compared only when both have the text loaded.
      if (this.hasText != other.hasText)
        return false;

      if (!this.hasText)
        return true;

      if (this.dataFlags[CoreDataFlags.Master1] != other.dataFlags[CoreDataFlags.Master1])
        return false;

      if (!this.dataFlags[CoreDataFlags.Master1])
        return true;

      return this.Text == other.Text;  
    }
  }
}
