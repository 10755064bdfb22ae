/*
 * Business entity that stores a rich-text note together with a collection of attachments and has
 * no parent collection. Data moves between the NotesWithAttachmentsData transfer object and the
 * entity's data buffer in UpdateContent and PushContent. Flags select which parts move: the master
 * part carries the HasText marker, Text is Master1 and Attachments is Master2. During an edit,
 * modification flags come from comparing the buffer with the edit context's original buffer. The
 * Changed event, the Text descriptor and a lazily created AttachmentCollection give outside code
 * access.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.General
{
    [BMRedirectParent]
    [BODescriptorType(typeof(Descriptor))]
    public abstract class NotesWithAttachments : BusinessEntity<NotesWithAttachmentsData, NotesWithAttachmentsDataBuffer, BOEditContext<NotesWithAttachmentsDataBuffer>>,
                                                 IParentContent, ICoreAttachmentContainer
    {
        /// <summary>
        /// Created on first access of Attachments and then reused.
        /// </summary>
        private AttachmentCollection attachments;

        #region Abstracts

        protected abstract NotesWithAttachmentsData GetEntityData(CoreDataFlags flags);
        internal abstract LobCategory GetLobCategory();

        #endregion

        /// <summary>
        /// Internal, so only subclasses within this assembly can be created.
        /// </summary>
        internal NotesWithAttachments()
        {
        }

        #region Redirections

        public Null ParentCollection
        {
            get { return null; }
        }

        #endregion

        #region Overrides

        protected sealed override CoreCollection GetParentCollection()
        {
            return null;
        }

        #region IDataContainer

        /// <summary>
        /// When only the text part is requested and the buffer says there is no text, returns an
        /// empty object flagged Master1 instead of calling GetEntityData.
        /// </summary>
        protected sealed override NotesWithAttachmentsData PullContent(CoreDataFlags flags)
        {
            if(flags == CoreDataFlags.Master1 && !dataBuffer.HasText)
                return new NotesWithAttachmentsData(){
                    DataFlags = CoreDataFlags.Master1
                };

            return this.GetEntityData(flags);
        }

        internal sealed override CoreDataFlags SupportedDataFlags
        {
            get
            {
                return DataFlags.All;
            }
        }

        protected sealed override void OnInitializeNew()
        {
        }

        /// <summary>
        /// HasText is always copied. Text is taken only when the source carries the Text flag, and
        /// it is set to null while HasText is false, whatever the source text holds.
        /// </summary>
        protected sealed override void UpdateContent(NotesWithAttachmentsData source)
        {
            dataBuffer.hasText = source.HasText;

            if (source.dataFlags[DataFlags.Text])
            {
                if(!dataBuffer.HasText)
                    dataBuffer.SetContent(null);
                else dataBuffer.SetContent(source.Text);
            }

            if (source.dataFlags[DataFlags.Attachments])
                AttachmentCollectionBuffer.UpdateContent(this, ref dataBuffer.Attachments, source.Attachments);
        }

        /// <summary>
        /// HasText is always written. When editing with an original buffer, attachments are pushed
        /// along with that buffer's attachments, and otherwise with null.
        /// </summary>
        protected sealed override void PushContent(NotesWithAttachmentsData target)
        {
            target.HasText = dataBuffer.HasText;

            if (target.dataFlags[DataFlags.Text])
                target.Text = dataBuffer.Text;

            if(target.dataFlags[DataFlags.Attachments])
                AttachmentCollectionBuffer.PushContent(this, dataBuffer.Attachments, ref target.Attachments, 
                                                       EditContext != null && EditContext.OriginalDataBuffer != null ? EditContext.OriginalDataBuffer.Attachments : null);
        }

        internal sealed override void UnloadContent()
        {
            dataBuffer.UnloadContent();
        }

        #endregion

        /// <summary>
        /// After an edit is committed, the attachments buffer is handed by reference to
        /// AttachmentCollectionBuffer.ClearPeristent.
        /// </summary>
        protected override void OnEditCommited()
        {
            AttachmentCollectionBuffer.ClearPeristent(this, ref dataBuffer.Attachments);
        }

        /// <summary>
        /// Called during an edit; OriginalDataBuffer is dereferenced without a null check. The
        /// Master flag tracks only a change in HasText, while Text and Attachments each compare
        /// their own data.
        /// </summary>
        protected sealed override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(DataFlags.Master, dataBuffer.HasText != editContext.OriginalDataBuffer.HasText);
            editContext.SetModificationFlags(DataFlags.Text, !dataBuffer.TextDataEquals(editContext.OriginalDataBuffer));
            editContext.SetModificationFlags(DataFlags.Attachments, !AttachmentCollectionBuffer.DataEquals(dataBuffer.Attachments, editContext.OriginalDataBuffer.Attachments));
        }

        public event EventHandler Changed;
        /// <summary>
        /// Subscribers to Changed hear about a change after the base handling has run.
        /// </summary>
        protected sealed override void OnChanged()
        {
            base.OnChanged();
            if (Changed != null)
                Changed.SafeInvoke(this);
        }

        #region IContentComponent

        protected sealed override BOValidationRule[] GetValidationRules()
        {
            return Array<BOValidationRule>.Empty;
        }

        #endregion

        #endregion

        #region Public Interfaces

        /// <summary>
        /// Indicates whether the record contains textual text or attachments
        /// (regardless of which data are currently available).
        /// </summary>
        public bool HasContent
        {
            // Answers from the HasText marker and the attachment count, so it works even when the
            // text itself has not been loaded.
            get
            {
                using (this.OpenAccessibleScope())
                    return dataBuffer.HasText || (dataBuffer.Attachments != null && dataBuffer.Attachments.Count > 0);
            }
        }

        public string Text
        {
            get
            {
                return Properties.TextProperty.GetDescriptor().GetValue(this);
            }
            set
            {
                Properties.TextProperty.GetDescriptor().SetValue(this, value);
            }
        }

        /// <summary>
        /// Requires editing, empties the buffer content and reports the change to ContentChanged,
        /// all inside a synchronization scope.
        /// </summary>
        public void Clear()
        {
            using (this.OpenSynchronizationScope())
            {
                EnsureIsEditing();
                dataBuffer.ClearContent();
                ContentChanged();
            }
        }

        public AttachmentCollection Attachments
        {
            get
            {
                // The null check and creation share the synchronization scope, so concurrent
                // callers get a single collection.
                using (this.OpenSynchronizationScope())
                    return attachments ?? (attachments = new AttachmentCollection(this));
            }
        }

        #endregion

        #region ICoreAttachmentContainer

        /// <summary>
        /// Exposes the buffer's attachment field directly to the attachment infrastructure,
        /// including replacing it.
        /// </summary>
        AttachmentCollectionBuffer ICoreAttachmentContainer.DataBuffer
        {
            get
            {
                return DataBuffer.Attachments;
            }
            set
            {
                DataBuffer.Attachments = value;
            }
        }

        LobCategory ICoreAttachmentContainer.LobCategory
        {
            get { return GetLobCategory(); }
        }

        #endregion

        /// <summary>
        /// All combines the base master flag with both content flags; SupportedDataFlags reports
        /// this set.
        /// </summary>
        internal new sealed class DataFlags : BusinessEntity.DataFlags
        {
            internal const CoreDataFlags Text = CoreDataFlags.Master1;
            internal const CoreDataFlags Attachments = CoreDataFlags.Master2;
            internal new const CoreDataFlags All = CoreDataFlags.Master | Text | Attachments;

            private DataFlags()
            {
            }
        }

        /// <summary>
        /// Resolves the Text property id to TextProperty and defers every other id to the base
        /// descriptor.
        /// </summary>
        internal sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Text)
                    return Properties.TextProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        public new abstract class Properties : BusinessObject.Properties
        {
            private Properties()
            {
            }

            public sealed class TextProperty : BORichTextPropertyDescriptor<NotesWithAttachments>
            {
                private static readonly TextProperty sharedDescriptor = new TextProperty();

                public static TextProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private TextProperty()
                    : base(PropertyIds.Text)
                {

                }

                /// <summary>
                /// Associates the text property with the Text data flag; reads and writes go
                /// straight to the data buffer's Text.
                /// </summary>
                protected override CoreDataFlags CoreDataAvailableFlags
                {
                    get
                    {
                        return DataFlags.Text;
                    }
                }

                protected override BOPropertyValue<string> CoreGetValue(NotesWithAttachments component)
                {
                    return component.dataBuffer.Text;
                }
                protected override void CoreSetValue(NotesWithAttachments component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Text = value.Value;
                }
            }
        }
    }
}
