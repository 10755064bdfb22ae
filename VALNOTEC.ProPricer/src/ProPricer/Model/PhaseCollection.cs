/*
 * Holds a proposal's phases in start date order and keeps them consistent with the proposal
 * period. Incoming data is sorted by start date before loading, and item order is kept, so a
 * phase's position matches its dates. While the collection is updating, edit and change notices
 * are dropped. Otherwise a change to one phase is raised again for the others, because their
 * editable state and date ranges depend on their neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model
{
    /// <summary>
    /// Represents a collection of proposal phases
    /// </summary>
    public sealed partial class PhaseCollection : ChildEntity<Proposal, PhaseCollection, Phase, PhaseData, PhaseDataBuffer, PhaseEditContext>.BMCollection
    {
        #region Constructors

        private PhaseCollection() { }

        #endregion

        /// <summary>
        /// The proposal's period on its timescale. Phases use it for the first phase's default
        /// start, the last phase's end and the bounds of their date ranges.
        /// </summary>
        internal TimePeriod BasePeriod { get { return Parent.TimescaledPeriodInternal; } }

        /// <summary>
        /// Permissions are the base ones narrowed by the proposal phase info target, derived the
        /// same way as in Phase.
        /// </summary>
        protected override PermissionSet GetPermissionsCore()
        {
            return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_PhaseInfo));
        }

        /// <summary><see cref="CollectionDataSynchronizer{T,D}.PreprocessContent"/></summary>
        protected override void PreprocessContent(ref DataContainer<PhaseData> content)
        {
            // Sorting here makes the load order follow start dates, which Phase relies on when it
            // treats the previous and next items as its neighbours.
            content.Items.Sort(StartDateComparer.Instance);
        }

        #region Nested Types

        private sealed class StartDateComparer : IComparer<PhaseData>
        {
            private StartDateComparer() { }

            public int Compare(PhaseData x, PhaseData y)
            {
                return x.StartDate.CompareTo(y.StartDate);
            }

            public static readonly StartDateComparer Instance = new StartDateComparer();
        }

        #endregion

        #region Interface

        /// <summary>
        /// Gets the phase with the specified index.
        /// </summary>
        public new Phase this[int index] { get { return base[index]; } }

        #endregion

        #region Implementation

        protected override bool KeepItemOrder()
        {
            return true;
        }

        /// <summary>
        /// Each phase needs at least one frame, so the count is capped at the period's duration;
        /// for example, a three-frame period allows three phases. An empty collection can always
        /// take its first phase.
        /// </summary>
        protected override bool IsAddableCore()
        {
            return items.Count == 0 || items.Count < BasePeriod.Duration;
        }

        internal bool IsUpdating() { return StateIs(StateFlags.Updating); }

        protected override void OnEdited(BOCollectionEditEventArgs e)
        {
            if (IsUpdating()) return;
            base.OnEdited(e);
        }

        protected override bool SuppressChildCollectionChanged(CoreCollectionChangedEventArgs e)
        {
            return true;
        }

        protected override void OnChanged(CoreCollectionChangedEventArgs e)
        {
            // While updating, neither the base notice nor the notices to the other phases are
            // raised.
            if (IsUpdating()) return;
            base.OnChanged(e);
            // Update edit state of other items 

            if (onChanged == null || e.Item == null || items.Count < 2)
                return;
            // Read-only state and date ranges come from the previous and next phases, so every
            // other phase is reported as changed. This is skipped when there is no listener, no
            // single item, or fewer than two phases.
            foreach (var item in items)
                if ((object)item != e.Item)
                    RaiseOnChanged(CoreCollectionChangedEventArgs.ItemChanged(item), false);
        }

        /// <summary>
        /// Moves the first phase to the new period start and pushes its old start onto the
        /// proposal's undo context; later phases keep their starts. An edit notice follows only if
        /// the start changed, while a refresh follows whenever there are phases. Both go straight
        /// to the base handlers, bypassing the updating check and the per-item notices above.
        /// </summary>
        internal void OnTimescaleInfoChanged(TimescaleInfo oldInfo, TimescaleInfo newInfo)
        {
            if (items.Count == 0)
                return;
            var firstPhase = items[0];
            var basePeriod = BasePeriod;
            var newStart = basePeriod.Start.Value;
            if (firstPhase.UpdateStartDate(newStart, Parent.ChildUndoContext))
                base.OnEdited(new BOCollectionEditEventArgs(BOCollectionEditAction.Update, null));

            base.OnChanged(CoreCollectionChangedEventArgs.Refresh);
        }

        internal void UpdatePosition(Phase item, int position)
        {
            if(!items.Move(item.index, position))
                return; // No movement
            // Update index values
            for (int i = items.Count - 1; i >= 0; --i)
                items[i].index = i;
        }

        #endregion
    }
}
