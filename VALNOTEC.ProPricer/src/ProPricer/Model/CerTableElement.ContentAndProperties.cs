/*
 * Keeps the editable state of a CER table element: a resource group, a base level text and an
 * optional factor in a data buffer, plus two child collections of base filter items and derivative
 * elements. Content comes in through UpdateContent and goes out through PushContent. In both, each
 * part is moved only when its data flag is set, so Master, Detail1 and Detail2 can be loaded or
 * saved on their own. Comparing master fields with the original buffer sets the Master
 * modification flag. Child collection edits set the matching Detail flag and invalidate the
 * validation rule that depends on that collection. Public properties go through the shared
 * property descriptors rather than touching the buffer, and the uniqueness check relies on the
 * parent collection's index keyed by resource group.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    using BOEditContext = BOEditContext<CerTableElementDataBuffer>;
    using BMObject = Core.EntityModels.BusinessEntity<CerTable, CerTableElementCollection, CerTableElement, CerTableElementData, CerTableElementDataBuffer, BOEditContext<CerTableElementDataBuffer>>.BMObject;
    
    public sealed partial class CerTableElement : BMObject, IAccessTagNode, ICopyProcessor<CerTableElement, CopyOptions>, ICopyable<CerTableElement>
    {
        /// <summary>
        /// Both child collections are created empty in OnInitializeNew or filled from data in
        /// UpdateContent, and are released in DisposeChildContent.
        /// </summary>
        private CerTableElementBaseFilterItemCollection baseFilterItems;
        private CerTableElementDerivativeElementCollection derivativeElements;
        /// <summary>
        /// Handle into a key index that maps a ResourceGroup to CerTableElement entries.
        /// </summary>
        internal Core.BOKeyIndex<ResourceGroup, CerTableElement>.Handle cerIndexHandle;

        private CerTableElement() { }
        /// <summary>
        /// Fails as soon as any other element in the same parent collection is indexed under this
        /// element's resource group. For example, if two elements both point at group A, checking
        /// either one finds the other and reports the rule's error.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            // Refreshes the indexes first so that a resource group changed in a pending edit is
            // found under its new key, not its old one.
            EditManager.UpdateIndexes(parentCollection);
            foreach (var matchedComponent in parentCollection.cerIndex.FindAll(dataBuffer.ResourceGroup))
            {
                // The lookup can return this element itself, so only a different instance counts
                // as a duplicate.
                if (!ReferenceEquals(matchedComponent, this))
                {
                    sender.SetErrorInfo(this, ref errorInfo);
                    return false;
                }
            }
            return true;
        }
        internal override void UpdateIndexes()
        {
            // The base indexes are refreshed before this element is re-registered in the parent's
            // resource group index.
            base.UpdateIndexes();
            parentCollection.cerIndex.Update(this);
        }
        protected override string GetComponentTitle()
            => ResourceGroup.GetNameOrDefault();
        protected override void OnInitializeNew()
        {
            // A new element starts with a fixed base level and with empty child collections, ready
            // for editing.
            base.OnInitializeNew();
            dataBuffer.BaseLevel = "HR";
            Core.EntityModels.ChildEntity<CerTableElement,CerTableElementBaseFilterItemCollection,CerTableElementBaseFilterItem,CerTableElementData.BaseFilterItem,CerTableElementDataBuffer.BaseFilterItem,BOEditContext<CerTableElementDataBuffer.BaseFilterItem>>.BMCollection.Initialize(ref baseFilterItems, this);
            Core.EntityModels.ChildEntity<CerTableElement,CerTableElementDerivativeElementCollection,CerTableElementDerivativeElement,CerTableElementData.DerivativeElement,CerTableElementDataBuffer.DerivativeElement,BOEditContext<CerTableElementDataBuffer.DerivativeElement>>.BMCollection.Initialize(ref derivativeElements, this);
        }
        protected override void UpdateContent(CerTableElementData source)
        {
            // Each block runs only when the source carries its flag, so a load of details alone
            // leaves the master fields as they are, and the reverse.
            if (source.GetDataFlags(CoreDataFlags.Master))
            {
                dataBuffer.ResourceGroup = ParentLibrary.ResourceGroups.Resolve(source.ResourceGroupId);
                dataBuffer.BaseLevel = source.BaseLevel;
                // A null FactorId leaves the buffer without a factor; otherwise the id is resolved
                // against the parent library, just as the resource group is.
                dataBuffer.Factor = source.FactorId != null ? ParentLibrary.Factors.Resolve(source.FactorId.Value) : null;
            }
            // Detail2 carries the base filter items and Detail1 the derivative elements, matching
            // the names in the DataFlags class.
            if (source.GetDataFlags(CoreDataFlags.Detail2))
                Core.EntityModels.ChildEntity<CerTableElement,CerTableElementBaseFilterItemCollection,CerTableElementBaseFilterItem,CerTableElementData.BaseFilterItem,CerTableElementDataBuffer.BaseFilterItem,BOEditContext<CerTableElementDataBuffer.BaseFilterItem>>.BMCollection.InitializeOrUpdate(ref baseFilterItems, this, source.BaseFilterItems);
            if (source.GetDataFlags(CoreDataFlags.Detail1))
                Core.EntityModels.ChildEntity<CerTableElement,CerTableElementDerivativeElementCollection,CerTableElementDerivativeElement,CerTableElementData.DerivativeElement,CerTableElementDataBuffer.DerivativeElement,BOEditContext<CerTableElementDataBuffer.DerivativeElement>>.BMCollection.InitializeOrUpdate(ref derivativeElements, this, source.DerivativeElements);
        }
        protected override void PushContent(CerTableElementData target)
        {
            // Mirrors UpdateContent: references are written back as ids, and only the parts the
            // target's flags ask for are filled.
            if (target.GetDataFlags(CoreDataFlags.Master))
            {
                target.ResourceGroupId = dataBuffer.ResourceGroup.Id;
                target.BaseLevel = dataBuffer.BaseLevel;
                // When there is no factor, FactorId is set to null.
                target.FactorId = dataBuffer.Factor != null ? dataBuffer.Factor.Id : (EntityId?)null;
            }
            if ((target.DataFlags & CoreDataFlags.Detail2) != 0)
                target.BaseFilterItems = baseFilterItems.GetContent();
            if (target.GetDataFlags(CoreDataFlags.Detail1))
                target.DerivativeElements = derivativeElements.GetContent();
        }
        /// <summary>
        /// Only the three master fields are compared; changes to the child collections are tracked
        /// separately through OnChildCollectionEdited.
        /// </summary>
        private static bool MasterDataEquals(CerTableElementDataBuffer x, CerTableElementDataBuffer y)
            => x.ResourceGroup == y.ResourceGroup
            && x.BaseLevel == y.BaseLevel
            && x.Factor == y.Factor;
        protected override void UpdateModificationFlags()
        {
            // Passes false when all three master fields match the original buffer again, and true
            // otherwise.
            editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
        }        
        protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
        {
            // Each collection sets its own Detail flag and invalidates the property id its
            // required-items rule depends on (Bases or Derivatives), so that rule is checked
            // again. Edits from any other sender are ignored.
            if (ReferenceEquals(sender, baseFilterItems))
            {
                editContext.SetModificationFlags(CoreDataFlags.Detail2, true);
                ValidationManager.Invalidate(PropertyIds.Bases);
                return;
            }
            if (ReferenceEquals(sender, derivativeElements))
            {
                editContext.SetModificationFlags(CoreDataFlags.Detail1, true);
                ValidationManager.Invalidate(PropertyIds.Derivatives);
                return;
            }
        }
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            // Both child collections are deleted under the same undo context before the base class
            // runs its own deletion step.
            CoreComponent.DeleteChildContent(baseFilterItems, undoContext);
            CoreComponent.DeleteChildContent(derivativeElements, undoContext);
            base.DeleteChildContent(undoContext);
        }
        protected override void DisposeChildContent()
        {
            CoreComponent.Dispose(ref baseFilterItems);
            CoreComponent.Dispose(ref derivativeElements);
            base.DisposeChildContent();
        }
        #region IAccessTagNode Implementation

        /// <summary>
        /// Access tags come from the resource group; the null-conditional yields null when there is
        /// no data buffer.
        /// </summary>
        protected override BusinessObject GetAccessTagSetProvider() => dataBuffer?.ResourceGroup;

        #endregion
        void ICopyProcessor<CerTableElement, CopyOptions>.CopyTo(CerTableElement target, CopyOptions options)
        {
            // Does nothing unless the options ask for content.
            if (!options.Content) return;
            EnsureCanOverwrite(target);
            // The target's own resource group is saved before the import and put back afterwards.
            // For example, copying from an element in group A into one in group B gives the target
            // the source's other content but keeps B. If the target had no group, whatever the
            // import set stays.
            var resourceGroup = target.dataBuffer.ResourceGroup;
            var data = ExportContent();
            // Content is exported from this element and imported into the target with
            // CoreDataFlags.None.
            target.ImportContent(data, CoreDataFlags.None);
            if (resourceGroup != null) target.dataBuffer.ResourceGroup = resourceGroup;
        }
        private void EnsureCanOverwrite(CerTableElement target)
        {
            // Both elements must share the same component context before the target can be
            // overwritten.
            this.EnsureSameComponentContext(target);
        }
        #region Component Properties & References

        /// <summary>
        /// Returns the static rule array, which every instance shares.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
            => rules;

        #region ResourceGroup

        public ResourceGroup ResourceGroup
        {
            get { return (ResourceGroup)ResourceGroupProperty.GetDescriptor().GetValue(this); }
            // Going through the descriptor runs its checks; for example, setting ResourceGroup
            // calls EnsureIsNotUsed on the element.
            set { ResourceGroupProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        #region BaseLevel

        public string BaseLevel
        {
            get { return BaseLevelProperty.GetDescriptor().GetValue(this); }
            set { BaseLevelProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        #region Factor

        public Factor Factor
        {
            get { return (Factor)FactorProperty.GetDescriptor().GetValue(this); }
            set { FactorProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion
        #region BaseFilterItems

        public CerTableElementBaseFilterItemCollection BaseFilterItems
        {
            // The collection is read inside an accessible scope, which is disposed as soon as the
            // getter returns.
            get { using (OpenAccessibleScope()) return baseFilterItems; }
        }
        #endregion
        #region DerivativeElements
        public CerTableElementDerivativeElementCollection DerivativeElements
        {
            get { using (OpenAccessibleScope()) return derivativeElements; }
        }
        #endregion
        #endregion
        #region ICopyable<CerTableElement> Implementation
        public void CopyTo(CerTableElement target)
        {
            // Both overloads go through DoCopyTo; this one uses CopyOptions.Default.
            this.DoCopyTo(target, CopyOptions.Default);
        }
        public void CopyTo(CerTableElement target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }
        #endregion
    }
}
