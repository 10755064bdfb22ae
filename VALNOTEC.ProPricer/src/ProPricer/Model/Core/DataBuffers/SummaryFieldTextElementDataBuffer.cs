/*
 * Holds the editable state of a summary field text element: the value it belongs to, a text kind,
 * either literal text or a resolved text template, and an attachment collection. Content comes in
 * through UpdateContent and goes out through PushContent, and each part is guarded by its own data
 * flag: Master for the value, Master1 for text or template, Master2 for attachments, with the
 * combined Master | Master1 check guarding the kind. The type field says which of text or template
 * is meaningful, and SetContent keeps the other one cleared. UnloadContent drops loaded text but
 * keeps the kind, so comparisons look at text only when it is loaded on both sides.
 */
using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    /// <summary>
    /// Buffers the local state of a business object derived from <see cref="SummaryFieldTextElement" />.
    /// </summary>
    public sealed class SummaryFieldTextElementDataBuffer : BODataBuffer
    {
        private ISummaryFieldValue value;
        private TaskTextType type;
        private string text;
        private ITextTemplate template;
        internal AttachmentCollectionBuffer Attachments;

        internal ISummaryFieldValue Value
        {
            get => value;
            set
            {
                // Only a Title value goes through SetReferenceField, given a local copy of the old
                // Title; the local is then discarded, so only the call's effect on reference
                // tracking matters, while other kinds of value are stored without that step.
                Title value0 = this.value as Title;
                SetReferenceField(ref value0, value as Title);
                this.value = value;
            }
        }

        /// <summary>
        /// There is no setter; the kind changes only through Text, Template, Initialize,
        /// UpdateContent and ClearContent.
        /// </summary>
        internal TaskTextType Type => type;

        internal string Text
        {
            get => text;
            set
            {
                // A null or empty string makes the element Empty rather than Value, and SetContent
                // then also clears any template.
                type = string.IsNullOrEmpty(value) ? TaskTextType.Empty : TaskTextType.Value;
                SetContent(value, null);
            }
        }

        internal ITextTemplate Template
        {
            get => template;
            set
            {
                type = value == null ? TaskTextType.Empty : TaskTextType.Template;
                SetContent(null, value);
            }
        }

        /// <summary>
        /// A set template wins over literal text; Text is an empty string rather than null whenever
        /// SetContent has run.
        /// </summary>
        internal string ActualText => Template != null ? Template.Text : Text;

        internal SummaryFieldTextElementDataBuffer() { }

        internal new SummaryFieldTextElement Owner { get => (SummaryFieldTextElement)base.Owner; }

        /// <summary>
        /// Stays true for a Value or Template kind even after UnloadContent has dropped the text
        /// itself.
        /// </summary>
        internal bool HasContent => Type != TaskTextType.Empty || (Attachments != null && Attachments.Count > 0);

        internal override bool IsActive => base.IsActive && !Owner.IsNew();

        internal override void Initialize(BusinessObject owner)
        {
            base.Initialize(owner);

            // A new buffer starts Empty with an empty string and no template.
            type = TaskTextType.Empty;
            SetContent(null, null);
        }

        private void SetContent(string value, ITextTemplate template)
        {
            // Null is stored as an empty string, so Text does not return null once content has
            // been set.
            text = value ?? string.Empty;
            SetReferenceField(ref this.template, template);
        }

        internal void UpdateContent(SummaryFieldTextElementData source)
        {
            // The kind is read first because the Master1 branch below uses it to choose between
            // literal text and a template looked up by TextTemplate.Resolve from the owner's type,
            // library and TemplateId.
            if (source.dataFlags[CoreDataFlags.Master | CoreDataFlags.Master1])
                type = source.Type;
            if (source.dataFlags[CoreDataFlags.Master1])
            {
                if (type == TaskTextType.Value)
                    SetContent(source.Text, null);
                else if (type == TaskTextType.Template)
                    SetContent(null, TextTemplate.Resolve(Owner.Type, Owner.ComponentContext.Library, source.TemplateId.Value));
                else
                    SetContent(null, null);
            }
            if (source.dataFlags[CoreDataFlags.Master2])
                AttachmentCollectionBuffer.UpdateContent(Owner, ref Attachments, source.Attachments);
        }

        internal void UnloadContent()
        {
            // Only text that is both present and loaded is dropped; clearing Master1 tells
            // TextDataEquals and PushContent that the text is absent, while the kind stays
            // unchanged.
            if (type != TaskTextType.Empty && dataFlags[CoreDataFlags.Master1])
            {
                SetDataFlags(CoreDataFlags.Master1, false);
                SetContent(null, null);
            }
            AttachmentCollectionBuffer.UnloadContent(Owner, ref Attachments);
        }

        internal void ClearContent()
        {
            // Unlike UnloadContent, this resets the kind to Empty and leaves the data flags as
            // they are.
            type = TaskTextType.Empty;
            SetContent(null, null);
            AttachmentCollectionBuffer.Clear(Owner, ref Attachments);
        }

        internal void PushContent(SummaryFieldTextElementData target)
        {
            if (target.dataFlags[CoreDataFlags.Master])
            {
                // Exactly one of TaskId, TitleId or ValueId is written, chosen by the runtime kind
                // of Value; any other value must be non-null and implement IIdProvider<EntityId>,
                // or the cast or the Id access throws.
                ISummaryFieldValue v = Value;
                if (v is Task task)
                    target.TaskId = task.Id;
                else if (v is Title title)
                    target.TitleId = title.Id;
                else
                    target.ValueId = ((IIdProvider<EntityId>)v).Id;
            }
            if (target.dataFlags[CoreDataFlags.Master | CoreDataFlags.Master1])
                target.Type = type;
            if (target.dataFlags[CoreDataFlags.Master1])
            {
                // An Empty kind writes neither Text nor TemplateId.
                if (type == TaskTextType.Value)
                    target.Text = Text;
                else if (type == TaskTextType.Template)
                    target.TemplateId = Template.Id;
            }
            if (target.dataFlags[CoreDataFlags.Master2])
            {
                BOEditContext<SummaryFieldTextElementDataBuffer> ec = Owner.EditContext;
                // The original buffer's attachments are passed only while an edit context exists;
                // otherwise null is passed.
                AttachmentCollectionBuffer.PushContent(Owner, Attachments, ref target.Attachments, ec?.OriginalDataBuffer?.Attachments);
            }
        }

        protected override void InitializeClone()
        {
            AttachmentCollectionBuffer.Clone(Owner, ref Attachments);
        }

        internal override void Dispose()
        {
            AttachmentCollectionBuffer.Dispose(Owner, ref Attachments);
            base.Dispose();
        }

        internal bool MasterDataEquals(SummaryFieldTextElementDataBuffer other)
        {
            // Both operands are interface-typed, so this compares the values by reference.
            return Value == other.Value;
        }

        internal bool TextDataEquals(SummaryFieldTextElementDataBuffer other)
        {
            // Example: both Template with Master1 loaded on one side only gives false; both
            // unloaded gives true whatever the text; both loaded compares template references.
            if (type != other.type)
                return false;
            if (type == TaskTextType.Empty)
                return true;
            if (dataFlags[CoreDataFlags.Master1] != other.dataFlags[CoreDataFlags.Master1])
                return false;
            if (!dataFlags[CoreDataFlags.Master1])
                return true;
            if (type == TaskTextType.Template)
                return Template == other.Template;
            else
                return text == other.text;
        }

    }
}
