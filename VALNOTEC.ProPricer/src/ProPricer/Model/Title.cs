/*
 * Title business object: a uniquely named entry in a title table that may name another title of
 * the same table as its parent, which builds a tree. Content moves between the data buffer and
 * TitleData through UpdateContent and PushContent, with the parent stored as an id and resolved in
 * the owning collection. Comparing master data against the original buffer sets the modification
 * flags. Deleting a title moves its children up to its own parent, and changes are forwarded to
 * its children. Copying to a title in another table remaps the parent by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.General;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof (Descriptor))]
    [BOBaseModelType(typeof (Core.BOBaseModel.Element))]
    public sealed partial class Title
        : UniqueNamedEntity<TitleTable, TitleCollection, Title, TitleData, TitleDataBuffer, BOEditContext<TitleDataBuffer>>.BMObject,
          IStandardObject,
          ISummaryFieldValue,
          IValueProvider<string>,
          ICopyProcessor<Title, CopyOptions>,
          ICopyable<Title>,
          IAccessTagTarget
    {
        /// <summary>
        /// Shared by every Title: the name must be present and unique, and GetValidationRules
        /// returns this same array.
        /// </summary>
        private static readonly BOValidationRule[] rules =
        {
            new BORequiredPropertyRule(NameProperty.GetDescriptor()),
            new BOUniqueNameRule(NameProperty.GetDescriptor())
        };

        private Title()
        {

        }

        /// <summary> Initializes this instance to predefault state. </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            // Standard buffer fields are initialized first, then both text fields are set to empty
            // strings instead of being left null.
            BOStandardDataBuffer.InitializeNew(dataBuffer);


            dataBuffer.Text1 = string.Empty;
            dataBuffer.Text2 = string.Empty;

        }

        /// <summary> Updates the instance to Current state according to source data. </summary>
        /// <param name="source"> Source data to update instance from. </param>
        protected override void UpdateContent(TitleData source)
        {
            base.UpdateContent(source);
            BOStandardDataBuffer.UpdateContent(this.dataBuffer, source);
            if (source.dataFlags[CoreDataFlags.Master])
            {
                // A missing ParentTitleId means no parent; otherwise the id is looked up in this
                // title's own collection.
                dataBuffer.ParentTitle = source.ParentTitleId.HasValue ?
                                              parentCollection.Resolve(source.ParentTitleId.Value) :
                                              default(Title);

                dataBuffer.Text1 = source.Text1;
                dataBuffer.Text2 = source.Text2;

            }
        }


        /// <summary> Pushes the object content into the target data object. </summary>
        /// <param name="target"> Target to push the instance content to. </param>
        protected override void PushContent(TitleData target)
        {
            base.PushContent(target);
            BOStandardDataBuffer.PushContent(this.dataBuffer, target);
            if (target.dataFlags[CoreDataFlags.Master])
            {
                // With no parent, ParentTitleId is not assigned, so the target keeps whatever
                // value it already held.
                if (dataBuffer.ParentTitle != null) target.ParentTitleId = dataBuffer.ParentTitle.Id;

                target.Text1 = dataBuffer.Text1;
                target.Text2 = dataBuffer.Text2;

            }
        }

        private static bool MasterDataEquals(TitleDataBuffer x, TitleDataBuffer y)
        {


            // Parents are compared by reference, so pointing to a different Title object counts as
            // a master change.
            return (BOStandardDataBuffer.Equals(x, y)

                    && x.ParentTitle == y.ParentTitle
                    && x.Text1 == y.Text1
                    && x.Text2 == y.Text2);
        }

        /// <summary> Updates the new-modification flags. </summary>
        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();
            // The Master flag is raised whenever the edited buffer differs from the original
            // snapshot.
            editContext.SetModificationFlags(CoreDataFlags.Master,
                                             !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }

        /// <summary> Overriden to update children. </summary>
        protected override void OnDelete(Transaction transaction)
        {
            // The table is notified first, then each child of this title moves up to this title's
            // parent; for example, deleting B from the chain A, B, C makes A the parent of C.
            Parent.OnElementDeleting(this, transaction);

            // newParent is read before the loop and may be null, in which case the children become
            // roots.
            Title newParent = ParentTitle;
            foreach (Title child in ParentCollection.items)
            {
                if (child.dataBuffer.ParentTitle == this)
                {
                    child.BeginEdit();
                    child.dataBuffer.ParentTitle = newParent;
                    child.EndEdit();
                }
            }
            base.OnDelete(transaction);
        }

        /// <summary> Overriden to update children. </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            foreach (Title child in ParentCollection.items)
            {
                if (child.dataBuffer.ParentTitle == this) child.OnReferencedObjectChanged(this);
            }
        }

        /// <summary> Gets the validation rules. </summary>
        /// <returns> Array of BOValidationRule. </returns>
        protected override BOValidationRule[] GetValidationRules()
        {
            return rules;
        }

        #region Properties

        public string Name
        {
            get { return NameProperty.GetDescriptor().GetValue(this); }
            set { NameProperty.GetDescriptor().SetValue(this, value); }
        }

        public string Description
        {
            get { return DescriptionProperty.GetDescriptor().GetValue(this); }
            set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
        }

        public Title ParentTitle
        {
            get { return ParentTitleProperty.GetDescriptor().GetValue(this); }
            set { ParentTitleProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        #region ISummaryFieldValue Members

        string IValueProvider<string>.Value
        {
            get
            {
                return Name;
            }
        }

        ISummaryFieldValueList<ISummaryFieldValue> ISummaryFieldValue.ParentCollection
        {
            get
            {
                return parentCollection;
            }
        }

        #endregion

        public bool IsChildOf(Title other)
        {
            using (this.OpenSynchronizationScope())
            {
                // A null title, the title itself, or a title from another table is never an
                // ancestor, so these cases return false without walking the chain.
                if (other != null && other != this && other.Parent == Parent)
                {
                    // Walks up the parent chain. For example, with A the parent of B and B the
                    // parent of C, C.IsChildOf(A) visits B, then A, and returns true.
                    for (Title t = ParentTitle; t != null; t = t.ParentTitle)
                    {
                        if (t == other) return true;
                    }
                }
                return false;
            }
        }

        public bool IsParentOf(Title other)
        {
            // Defined as the reverse of IsChildOf, so it follows the same null and same-table
            // rules.
            return (other != null && other.IsChildOf(this));
        }

        #region Copying

        public void CopyTo(Title target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(Title target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<Title, CopyOptions>.CopyTo(Title target, CopyOptions options)
        {
            // Only content is copied, so with Content off the call does nothing.
            if (!options.Content) return;

            // Check the parent validity:
            Title parent = this.dataBuffer.ParentTitle;
            if (parent != null)
            {
                // The target title and the title table may be not the same as current. Try to find an appropriate title in the table of the target:
                if (parent.Parent != target.Parent)
                {
                    // Across tables, the parent is matched by name in the target's collection; for
                    // example, a parent named "Lead" with no "Lead" title in the target table
                    // throws.
                    parent = target.ParentCollection.Find(parent.Name);
                    if (parent == null)
                        throw new ProPricerException(AssertionMessage.ParentNotFromSameTitleTable);
                }
                // After remapping, the parent must not be the target itself or one of the target's
                // descendants.
                if (parent == target) //selfReference
                    throw new ProPricerException(BOPropertyExceptionMessage.SelfReference_TitleParent);
                if (parent.IsChildOf(target))//Circular reference
                    throw new ProPricerException(BOPropertyExceptionMessage.CircularReference_TitleParent);
            }

            // Prepare target and copy content.
            TitleData data = ExportContent();
            // The exported id could point into the source table, so it is replaced with the
            // checked, possibly remapped parent's id.
            if (parent != null) data.ParentTitleId = parent.Id;
            target.ImportContent(data, CoreDataFlags.None);
        }

        #endregion


        public new AccessTagSet AccessTags
        {
            // Hides the inherited AccessTags member and exposes the set returned by
            // CoreGetAccessTags.
            get { return CoreGetAccessTags(); }
        }

        public void SetAccessTags(SetBuffer<AccessTag> accessTags)
        {
            CoreSetAccessTags(accessTags);
        }

        protected override string CoreDebugDisplay()
        {
            // For example, a title "Lead" with no parent shows Name: "Lead" Parent: (none),
            // followed by the state text.
            return "Name: \"" + Name + "\" " +
                   "Parent: " + ((ParentTitle != null) ? "\"" + ParentTitle.Name + "\"" : "(none)") + " " +
                   DebugDisplay_State();
        }


    }
}
