/*
 * Holds the stored fields of titles, title tables, time-and-material rate tables and their
 * elements, travel records and vendors. Most of these buffers hand out their AccessTagSet field by
 * reference through IAccessTagTargetDataBuffer. A caller therefore works on the field stored in
 * the buffer, not on a copy. The constructors are private, so none of these classes can be created
 * with new from outside the class. VendorDataBuffer ties its custom-field collection to the
 * buffer's own life cycle: it sets the collection up in Initialize, rebinds it in InitializeClone,
 * and releases it in Dispose.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers {
    //----- TitleTable data buffer
    public sealed class TitleTableDataBuffer : BOStandardDataBuffer, IFolderItemDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        internal SummaryFieldSortType SortType;

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Constructors

        private TitleTableDataBuffer() {
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        /// <summary>
        /// Returning by ref means any change made through the interface lands in this buffer's
        /// field.
        /// </summary>
        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion

        #region IFolderItemDataBuffer Members

        public Folder ParentFolder { get; set; }

        #endregion
    }

    //----- Title data buffer
    public sealed class TitleDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        internal Title ParentTitle;

        internal string Text1;
        internal string Text2;

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Constructors

        private TitleDataBuffer() {
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion
    }

    //----- TMRateTable data buffer
    public sealed class TMRateTableDataBuffer : DerivedResourceRateTableDataBuffer {
        #region Data

        /// <summary>
        /// Nullable, so "no fee set" stays distinct from a fee of zero.
        /// </summary>
        internal double? LaborFee;

        #endregion

        #region Constructors

        private TMRateTableDataBuffer() {
        }

        #endregion
    }

    //----- TMRateTableElement data buffer
    public sealed class TMRateTableElementDataBuffer : ResourceRateTableElementDataBuffer {
        #region Data

        internal RatePeriodDataBuffer RatePeriod;

        internal double? Fee;
        internal byte FiscalYearStart;

        #endregion

        #region Constructors

        private TMRateTableElementDataBuffer() {
        }

        #endregion
    }

    //----- Travel data buffers
    public sealed class TravelDataBuffer : BOStandardDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Constructors

        private TravelDataBuffer() {
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion
    }

    //----- Vendor data buffer
    public sealed class VendorDataBuffer : BONameDataBuffer, IAccessTagTargetDataBuffer {
        #region Data

        internal LocationInfoData Location;

        #region Classifications

        private SmallBusinessCode smallBusinessCode;

        /// <summary>
        /// Writes go through the base class's SetReferenceField instead of a plain assignment.
        /// Assigning smallBusinessCode directly would skip whatever that helper does.
        /// </summary>
        internal SmallBusinessCode SmallBusinessCode {
            get { return smallBusinessCode; }
            set { SetReferenceField(ref smallBusinessCode, value); }
        }

        #endregion

        #region Miscellaneous

        internal VendorStatus Status;

        internal string Comments;

        internal CustomFieldCollectionBuffer CustomFields;

        #endregion

        internal AccessTagSet AccessTagSet;

        #endregion

        #region Constructors

        private VendorDataBuffer() {
        }

        #endregion

        #region Internals

        /// <summary>
        /// The base initialization runs first. CustomFields is then bound to this buffer, using the
        /// vendor field definitions from the library reached through the owner's component context.
        /// </summary>
        internal override void Initialize(General.BusinessObject owner) {
            base.Initialize(owner);

            CustomFields.Initialize(this, owner.ComponentContext.Library.VendorFieldDefinitions);
        }

        /// <summary>
        /// After the base clone setup, the custom fields are rebound to this new buffer, so the
        /// clone does not share them with the source buffer.
        /// </summary>
        protected override void InitializeClone() {
            base.InitializeClone();

            CustomFields.InitializeClone(this);
        }

        /// <summary>
        /// Teardown runs in reverse order of Initialize: the custom fields are disposed before the
        /// base buffer.
        /// </summary>
        internal override void Dispose() {
            CustomFields.Dispose();

            base.Dispose();
        }

        #endregion

        #region IAccessTagTargetDataBuffer Members

        ref AccessTagSet IAccessTagTargetDataBuffer.AccessTagSet {
            get { return ref AccessTagSet; }
        }

        #endregion
    }
}
