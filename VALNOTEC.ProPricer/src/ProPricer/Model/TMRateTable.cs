/*
 * Business object for a TMRateTable, which adds a nullable LaborFee to the derived resource rate
 * table. LaborFee moves through the data buffer: UpdateContent loads it and PushContent writes it
 * back, both only when the Master flag is set, and MasterDataEquals includes it in change
 * detection. Copying goes through DoCopyTo into the explicit ICopyProcessor method. That method
 * can overwrite content, merge elements keyed by resource, or do both, after checking that the
 * source's base rate table would not make the target reference itself or form a loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof (Descriptor))]
    public sealed partial class TMRateTable
        : DerivedResourceRateTable<TMRateTableCollection, TMRateTable, TMRateTableData, TMRateTableDataBuffer,
            BOEditContext<TMRateTableDataBuffer>, TMRateTableElementCollection>.BMObject,
        ICopyProcessor<TMRateTable, TMRateTableCopyOptions>,
        ICopyable<TMRateTable>
    {

        #region Constructors
        private TMRateTable()
        {

        }
        #endregion Constructors

        /// <summary>
        /// Narrows the inherited manager to TMRateTableManager; if the collection's manager is some
        /// other type, the cast throws InvalidCastException.
        /// </summary>
        internal new TMRateTableManager SubEntityManager
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return (TMRateTableManager) parentCollection.Manager; }
        }

        public override FolderCategory ParentFolderType
        {
            get { return FolderCategory.TMRateTable; }
        }

        #region BOEntity Overrides

        /// <summary> Updates the instance to Current state according to source data. </summary>
        /// <param name="source"> Source data to update instance from. </param>
        protected override void UpdateContent(TMRateTableData source)
        {
            base.UpdateContent(source);

            // Only Master-flagged data carries LaborFee, so partial loads without that flag leave
            // the buffered fee untouched.
            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.LaborFee = source.LaborFee;
            }
        }


        /// <summary> Pushes the object content into the target data object. </summary>
        /// <param name="target"> Target to push the instance content to. </param>
        protected override void PushContent(TMRateTableData target)
        {
            base.PushContent(target);

            // Mirrors UpdateContent: the fee is written only when the target asks for Master data.
            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.LaborFee = dataBuffer.LaborFee;
            }
        }

        #endregion

        protected override bool MasterDataEquals(TMRateTableDataBuffer x, TMRateTableDataBuffer y)
        {

            // A change to LaborFee alone is enough to mark master data as differing; two null fees
            // compare equal under lifted equality.
            return (base.MasterDataEquals(x, y)
                    && x.LaborFee == y.LaborFee);


        }

        #region Properties

        public double? LaborFee
        {
            get { return Properties.LaborFeeProperty.GetDescriptor().GetNullableValue(this); }
            set { Properties.LaborFeeProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        #endregion

        #region Copying

        public void CopyTo(TMRateTable target)
        {
            this.DoCopyTo(target, TMRateTableCopyOptions.Default);
        }

        public void CopyTo(TMRateTable target, TMRateTableCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        void ICopyProcessor<TMRateTable, TMRateTableCopyOptions>.CopyTo(TMRateTable target, TMRateTableCopyOptions options)
        {

            // With neither content nor elements requested there is nothing to do, so the target is
            // left untouched.
            if (!options.Content && !options.Elements) return;

            if (options.Content)
            {
                // Validation runs before any deletion, so a rejected base rate table leaves the
                // target's elements intact.
                EnsureCanOverwrite(target);

                if (options.Elements)
                {
                    // Deletes target elements whose resource has no source element, or whose
                    // source element fails the filter; the remaining elements are updated by the
                    // merge below.
                    target.Elements.Delete(
                        t => !(Elements.Find(t.Resource) is TMRateTableElement current && 
                              (options.ElementFilter == null || options.ElementFilter(current)))
                        );
                }
                else
                {
                    // A content-only copy empties the target's element list rather than keeping
                    // stale elements.
                    target.Elements.DeleteAll();
                }

                // Copy content.
                TMRateTableData data = ExportContent();
                // OriginalName is cleared so the source's value is not imported into the target.
                data.OriginalName = null;
                target.ImportContent(data, CoreDataFlags.None);
            }

            if (options.Elements)
            {
                // Merge from the source elements
                IEnumerable<TMRateTableElement> sourceElements = Elements.ItemsToCopy();
                if (options.ElementFilter != null) sourceElements = sourceElements.Where(options.ElementFilter);


                foreach (TMRateTableElement sourceElement in sourceElements)
                {
                    // Elements are matched by resource: a missing match gets a newly added
                    // element, and an existing one is opened for editing.
                    TMRateTableElement targetElement = target.Elements.Find(sourceElement.Resource);
                    if (targetElement == null)
                    {
                        targetElement = target.Elements.AddNew();
                    }
                    else
                    {
                        targetElement.BeginEdit();
                    }

                    try
                    {
                        // If the copy or the commit fails, the pending edit is cancelled and the
                        // exception rethrown; elements committed earlier in the loop stay
                        // committed.
                        sourceElement.CopyTo(targetElement);
                        targetElement.EndEdit();
                    }
                    catch
                    {
                        targetElement.CancelEdit();
                        throw;
                    }
                }
            }
        }

        private void EnsureCanOverwrite(TMRateTable target)
        {
            this.EnsureSameComponentContext(target);

            // Checks run only when the source has a base that differs from the target's. For
            // example, with source base B and target T, T being B is a self reference, and T being
            // a base of B is a loop.
            IResourceRateTable thisBase = this.BaseRateTable;
            if (thisBase != target.BaseRateTable && thisBase != null)
            {
                if (target == thisBase)
                    throw new ProPricerException(BOPropertyExceptionMessage.SelfReference_RateTable);
                if (target.IsBaseOf(thisBase)) //Circular reference
                    throw new ProPricerException(BOPropertyExceptionMessage.CircularReference_RateTable);
            }
        }
        #endregion

        #region Resolve related

        protected override TMRateTableElementCollection ResolveElements()
        {
            // Resolves this table's element collection through the Element manager of
            // SubEntityManager.
            return this.SubEntityManager.Element.ResolveCollection(this);
        }
        #endregion
    }
}
