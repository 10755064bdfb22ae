/*
 * Holds a material assignment's associated cost: amount, spread, fiscal-year factors, learning
 * curve, resource assignment info and a flag set. The LinkSpread, LinkQty and Protected properties
 * each read and write one bit of Flags. Initialize wires the resource assignment info to this
 * buffer and creates a spread for the owner. InitializeClone re-wires the info and gives the clone
 * its own spread and factors, and Dispose releases the info before the base buffer.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    public sealed class MaterialAssignmentAssociatedCostDataBuffer : BONameDataBuffer
    {
        #region property access methods

        internal bool LinkSpread
        {
            get { return Flags.LinkSpread(); }
            // Each setter changes only its own bit. The getters use the flag extension methods on
            // Flags.
            set { SetFlags(MaterialAssociatedCostFlag.LinkSpread, value); }
        }

        internal bool LinkQty
        {
            get { return Flags.LinkQty(); }
            set { SetFlags(MaterialAssociatedCostFlag.LinkQty, value); }
        }

        internal bool Protected
        {
            get { return Flags.Protected(); }
            set { SetFlags(MaterialAssociatedCostFlag.Protected, value); }
        }

        /// <summary>
        /// ORs the bits in when value is true and masks them out when false, so other flags are
        /// kept.
        /// </summary>
        private void SetFlags(MaterialAssociatedCostFlag flags, bool value)
        {
            if (value)
                Flags |= flags;
            else
                Flags &= ~flags;
        }

        #endregion

        #region fields

        internal ResourceAssignmentInfoBuffer ResourceAssignmentInfo;
        internal MaterialAssociatedCostFlag Flags;
        internal double Amount;
        internal SpreadBuffer Spread;
        internal FYFactorsHolder FYFactors;
        internal LearningCurveAssignmentData LearningCurve;

        #endregion

        #region constructor

        MaterialAssignmentAssociatedCostDataBuffer() {}

        #endregion

        /// <summary>
        /// Casts the base owner, so it is only valid for a MaterialAssignmentAssociatedCost owner.
        /// </summary>
        internal new MaterialAssignmentAssociatedCost Owner { get { return (MaterialAssignmentAssociatedCost)base.Owner; } }

        #region data buffer implementation

        internal override void Initialize(BusinessObject owner)
        {
            base.Initialize(owner);

            ResourceAssignmentInfo.Initialize(this);
            // Spread is built from the typed Owner, so base.Initialize must already have set the
            // owner.
            Spread = new SpreadBuffer(Owner);
        }

        protected override void InitializeClone()
        {
            base.InitializeClone();

            ResourceAssignmentInfo.InitializeClone(this);
            // FYFactors is cloned only when a spread exists, so a clone without a spread keeps the
            // source's FYFactors value as it is.
            if (Spread != null)
            {
                Spread = Spread.Clone();
                FYFactors = FYFactors.Clone();
            }
        }

        internal override void Dispose()
        {
            ResourceAssignmentInfo.Dispose();

            base.Dispose();
        }

        #endregion
    }
}
