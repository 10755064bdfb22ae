/*
 * Holds the periods of one rate card element, each identified by its TimeFrame. AddNew converts
 * the requested period to the proposal's rate card time unit, checks that it lies inside the
 * system period (unless a restore operation is running) and that no existing period has it, and
 * only then creates the item. A key index on TimeFrame mirrors the item storage through the add,
 * remove, clear and dispose overrides. IdentityIndexController reads each period's key and stores
 * its index handle on the period.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class RateCardPeriodCollection : BusinessEntity<RateCardElement, RateCardPeriodCollection, RateCardPeriod, RateCardPeriodData, RateCardPeriodDataBuffer, BOEditContext<RateCardPeriodDataBuffer>>.BMCollection
    {
        #region Fields and constructors

        /// <summary>
        /// Index of the items keyed by TimeFrame, created in CoreInitializeItemStorage.
        /// </summary>
        internal
        BOKeyIndex<TimeFrame, RateCardPeriod> identityIndex;

        private RateCardPeriodCollection() { }

        #endregion

        #region Component Management

        internal new RateCardPeriodManager Manager { get { return (RateCardPeriodManager)base.Manager; } }

        #endregion

        #region Public members

        /// <summary>
        /// The period is converted before the checks, so the range test and the duplicate lookup
        /// both compare values in the rate card unit.
        /// </summary>
        public RateCardPeriod AddNew(TimeFrame period, IEditClient client = null)
        {
            using (this.OpenSynchronizationScope())
            {
                var scale = ParentProposal.RateCardTimescaleInfoInternal;
                period = period.ConvertTo(scale.Unit);

                // During a restore operation, the system period range check is skipped.
                if (EditClient.Current.GetService<IProposalRestoreOperation>() == null)
                {
                    var systemPeriod = scale.Convert(ParentWorkspace.SystemSettings.GetSystemPeriod(ParentProposal.PeriodUnitInternal));
                    if (!systemPeriod.Includes(period)) throw new ProPricerException(string.Format(BOPropertyExceptionMessage.ValueOutOfRange, systemPeriod.ToString()));
                }

                // Throws when a period with the same converted TimeFrame already exists.
                if (Find(period) != null) throw new ProPricerException(string.Format(BOExceptionMessage.UniquenessViolated, BODescription.RateCardPeriod));

                return AddNewCore(client, period);
            }
        }

        #endregion

        #region Identity index implementation

        /// <summary>
        /// The index is created together with the item storage, so it exists before any item is
        /// added.
        /// </summary>
        protected override void CoreInitializeItemStorage(int capacity)
        {
            base.CoreInitializeItemStorage(capacity);
            identityIndex = new BOKeyIndex<TimeFrame, RateCardPeriod>(IdentityIndexController.Instance);
        }
        /// <summary>
        /// Clearing and disposing the storage also clears or trims the index.
        /// </summary>
        protected override void CoreClearItemStorage() { base.CoreClearItemStorage(); identityIndex.Clear(); }
        protected override void CoreDisposeItemStorage() { base.CoreDisposeItemStorage(); identityIndex.TrimToZero(); }

        /// <summary>
        /// Each add and remove updates the index right after the base storage, keeping them in
        /// step.
        /// </summary>
        protected override void CoreAddItem(RateCardPeriod item) { base.CoreAddItem(item); identityIndex.Add(item); }
        protected override void CoreRemoveItem(RateCardPeriod item) { base.CoreRemoveItem(item); identityIndex.Remove(item); }

        private sealed class IdentityIndexController : IBOKeyIndexController<TimeFrame, RateCardPeriod>
        {
            public static readonly IdentityIndexController Instance = new IdentityIndexController();
            private IdentityIndexController() { }
            public BOKeyIndex<TimeFrame, RateCardPeriod>.Handle GetHandle(RateCardPeriod item) { return item.identityIndexHandle; }
            public void SetHandle(RateCardPeriod item, BOKeyIndex<TimeFrame, RateCardPeriod>.Handle value) { item.identityIndexHandle = value; }
            public TimeFrame GetKey(RateCardPeriod item) { return item.Period; }
            public int GetHashCode(TimeFrame key) { return key.GetHashCode(); }
            /// <summary>
            /// Keys are compared with TimeFrame's == operator and hashed with its GetHashCode.
            /// </summary>
            public bool Equals(TimeFrame x, TimeFrame y) { return x == y; }
        }

        #endregion
    }
}
