/*
 * Gives an owning ResourceAssignment a value-type view over its cost actuals, which are amounts
 * keyed by a period and a position. Read members open the owner's accessible scope. Write members
 * open its synchronization scope, require edit mode and reject keys the assignment cannot hold
 * with NotSupportedException. Writes tell the owner its content changed only when the buffer
 * reports an actual change. Enumeration goes through SafeIterator, which holds the synchronization
 * scope only while it fetches each item. It throws if the buffer is replaced or modified between
 * items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public partial class ResourceAssignment
    {
        public partial struct CostActualCollection : ICountedEnumerable<KeyValuePair<CostActualKey, double>>
        {
            /// <summary>
            /// The struct stores only this reference and reads owner.dataBuffer on every call, so
            /// every copy of the collection sees the same live data.
            /// </summary>
            private readonly ResourceAssignment owner;

            internal CostActualCollection(ResourceAssignment owner)
            {
                this.owner = owner;
            }

            public ResourceAssignment Owner
            {
                get { return owner; }
            }

            public int Count
            {
                get
                {
                    using var scope = owner.OpenAccessibleScope();
                    return DataBuffer.CostActuals.Count;
                }
            }

            public IEnumerator<KeyValuePair<CostActualKey, double>> GetEnumerator()
            {
                // The identity selector enumerates the whole buffer; no scope is opened here
                // because SafeIterator is lazy and takes its scope when enumeration begins.
                return SafeIterator(owner, source => source).GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public System.Nullable<double> GetValue(CostActualKey key)
            {
                using var scope = owner.OpenAccessibleScope();
                // An unsupported period yields null rather than an exception, although a period in
                // the wrong time unit still throws from SupportsCore. Only the period is checked
                // here, not whether a burden position is supported.
                return !SupportsCore(key.Period) ? null : DataBuffer.CostActuals.GetValue(key);
            }

            public void SetValue(CostActualKey key, double? value)
            {
                using var scope = owner.OpenSynchronizationScope();
                // The edit-mode check runs before the support check, so a non-editing owner fails
                // first whatever the key.
                EnsureIsEditing();
                if (!SupportsCore(key))
                    throw new System.NotSupportedException();

                // The buffer returns false when nothing changed, for example when the same value
                // is stored again, and then no change notification is raised.
                if (DataBuffer.CostActuals.SetValue(key, value))
                    OnChanged();
            }

            public void Clear()
            {
                using var scope = owner.OpenSynchronizationScope();
                EnsureIsEditing();
                if (DataBuffer.CostActuals.Clear())
                    OnChanged();
            }

            public void Remove(TimeFrame period)
            {
                using var scope = owner.OpenSynchronizationScope();
                EnsureIsEditing();
                if (!SupportsCore(period))
                    throw new System.NotSupportedException();

                if (DataBuffer.CostActuals.Remove(period))
                    OnChanged();
            }

            public bool Any()
            {
                return Count > 0;
            }

            public bool Any(TimeFrame period)
            {
                using var scope = owner.OpenAccessibleScope();
                return SupportsCore(period) && DataBuffer.CostActuals.Any(period);
            }

            public IEnumerable<KeyValuePair<CostActualKey, double>> Find(TimeFrame period)
            {
                using var scope = owner.OpenAccessibleScope();
                // The scope here covers only the support check. The returned sequence is lazy, and
                // SafeIterator opens its own scope each time it is enumerated. A period outside
                // the constraining period gives an empty sequence.
                return SupportsCore(period) ? SafeIterator(owner, source => source.Find(period)) : Iterators.Empty<KeyValuePair<CostActualKey, double>>();
            }

            private ResourceAssignmentDataBuffer DataBuffer { get { return owner.dataBuffer; } }

            private Proposal Proposal { get { return owner.ParentProposal; } }

            private Algorithm Algorithm { get { return Proposal.Algorithm; } }

            private void EnsureIsEditing()
            {
                owner.EnsureIsEditing();
            }

            private void OnChanged()
            {
                owner.ContentChanged();
            }

            /// <summary>
            /// A period whose unit differs from the proposal timescale, for example a week frame
            /// under a monthly timescale, throws ArgumentException. Otherwise support means the
            /// period lies inside the owner's timescaled constraining period.
            /// </summary>
            private bool SupportsCore(TimeFrame period)
            {
                if (period.Unit != Proposal.Timescale)
                    throw new System.ArgumentException("Invalid timescale", nameof(period));
                return owner.TimescaledConstrainingPeriod.Includes(period);
            }

            private bool SupportsBurdenCore()
            {
                return !Proposal.DirectRateTable.Type.IsFullyBurdened();
            }

            /// <summary>
            /// A burden position accepts actuals only if the rate table is not fully burdened, the
            /// element type supports actuals, and the position lies strictly above the assignment's
            /// BTL position. With BTLPosition 2, positions 3 and 4 pass and position 2 fails. The
            /// element is indexed before any check runs, so position must be a valid index into
            /// BurdenCostElements.
            /// </summary>
            private bool SupportsBurdenCore(int position)
            {
                var burden = Algorithm.BurdenCostElements[position];

                return SupportsBurdenCore()
                    && burden.Type.SupportsActual()
                    && position > owner.Info.BTLPosition;
            }

            private bool SupportsCore(CostActualKey key)
            {
                // This uses the non-short-circuit &, so the burden check runs even when the period
                // is outside the constraining period. Direct keys need only the period check.
                return SupportsCore(key.Period) & (key.IsDirect || SupportsBurdenCore(key.Position));
            }

            /// <summary>
            /// Yields items from the buffer chosen by sourceSelector, guarding against the buffer
            /// changing while a caller walks it. The buffer reference and its version are captured
            /// once, at the start.
            /// </summary>
            private static IEnumerable<KeyValuePair<CostActualKey, double>> SafeIterator(ResourceAssignment target, System.Func<CostActualBuffer, IEnumerable<KeyValuePair<CostActualKey, double>>> sourceSelector)
            {
                var scope = target.OpenSynchronizationScope();
                try
                {
                    target.EnsureIsAccessible();

                    var buffer = target.DataBuffer;
                    var version = buffer.CostActuals.Version;
                    foreach (var item in sourceSelector(buffer.CostActuals))
                    {
                        // The scope is released around each yield, so the caller's loop body does
                        // not run inside the synchronization scope. It is re-entered before the
                        // next item is fetched.
                        scope.Exit();
                        yield return item;
                        scope.Enter();

                        // Replacing the owner's buffer or bumping its version while the caller
                        // held an item makes further enumeration throw.
                        if (!ReferenceEquals(buffer, target.DataBuffer) || version != buffer.CostActuals.Version)
                            throw new System.InvalidOperationException("Invalid enumerator version");
                    }
                }
                finally { scope.Exit(); }
            }
        }
    }
}
