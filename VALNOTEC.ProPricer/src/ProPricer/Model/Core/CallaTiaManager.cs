/*
 * Prices resource assignments for one proposal and keeps their generated assignments current. A
 * family of rate managers snapshots the proposal's burden, direct, band, scheduled, exchange,
 * card, modifier and travel rate sources. Best-case and worst-case variants are chained to the
 * primary managers and fall back to them. The cost info manager combines their providers into
 * per-period cost results. Change notifications invalidate cached pricing and task assignment
 * collections and raise a request flag under updateGate. A background worker then rebuilds
 * allocation-driven and group assignments in ordered steps; when burden caps exist, it runs a
 * first pass, computes cap factors and runs a second pass. Callers that need a task's assignments
 * either update them inline or release the model gate and block on a per-task gate until the
 * worker finishes that task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Pricing;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal sealed partial class CallaTiaManager
    {
        /// <summary>
        /// Set once by Dispose; the change handlers return early once it is set, so a torn-down
        /// instance ignores notifications.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Snapshot of the proposal-level settings that affect pricing. Rate managers and the cost
        /// calculator read it by reference, so a refresh through Info.Update is seen by all of them
        /// at once.
        /// </summary>
        private ProposalInfo Info;
        private TimeFrame? escalationRateBaseDate;
        /// <summary>
        /// Captured once at construction; decides whether an autogroup change triggers a full
        /// reinvalidation.
        /// </summary>
        private bool applyAutogroups;
        /// <summary>
        /// Captured once at construction. When false, allocation items have their generated
        /// assignments cleared instead of recomputed, and only assignments generated by allocations
        /// hold back inline updates.
        /// </summary>
        private bool applyResourceAllocations;

        /// <summary>
        /// Primary managers, each caching providers for one rate source; Update polls them and
        /// combines their change flags.
        /// </summary>
        private AlgorithmManager algorithmManager;
        private BurdenRateManager burdenRateManager;
        private ResourceRateManager resourceRateManager;
        private BandRateManager bandRateManager;
        private ScheduledRateManager scheduledRateManager;
        private FactorRateManager factorRateManager;
        private CalendarManager calendarManager;
        private ExchangeRateManager exchangeRateManager;
        private CostInfoManager costInfoManager;
        private CapFactorManager capFactorManager;
        private CardRateManager cardRateManager;
        private RateModifierManager rateModifierManager;

        /// <summary>
        /// Best-case and worst-case variants. Each is chained to its primary counterpart and falls
        /// back to it when it has no separate table or element, so estimate blending can detect
        /// unchanged rates by reference.
        /// </summary>
        private BurdenRateManager tpeBestCaseBurdenRateManager;
        private BurdenRateManager tpeWorstCaseBurdenRateManager;
        private ResourceRateManager tpeBestCaseResourceRateManager;
        private ResourceRateManager tpeWorstCaseResourceRateManager;
        private BandRateManager tpeBestCaseBandRateManager;
        private BandRateManager tpeWorstCaseBandRateManager;
        /// <summary>
        /// Travel rate manager; it compares travelRateOverrideVersion to decide when to rebuild its
        /// cache.
        /// </summary>
        private TravelRateManager travelRateManager;

        /// <summary>
        /// Version counters bumped by the matching On...OverrideChanged handlers. A manager that
        /// stored an older value treats its source as changed on its next Update; the factor and
        /// travel managers here read theirs.
        /// </summary>
        private int burdenRateOverrideVersion;
        private int directRateOverrideVersion;
        private int bandRateOverrideVersion;
        private int scheduledRateOverrideVersion;
        private int exchangeRateOverrideVersion;
        private int factorRateOverrideVersion;
        private int travelRateOverrideVersion;

        /// <summary>
        /// Bumped by OnCardRateChanged; CardRateManager.Update compares it and drops its cached
        /// card rates when it differs.
        /// </summary>
        private int cardRateVersion;

        /// <summary>
        /// True once a worker has been started successfully; ResumeUpdateManager only restarts a
        /// worker that ran before.
        /// </summary>
        private bool updateStarted;
        /// <summary>
        /// True while the worker should keep running. StopUpdateManager clears it under updateGate,
        /// which makes the worker leave its loop at the next check.
        /// </summary>
        private bool updateEnabled;
        /// <summary>
        /// Managed thread id of the current worker, or -1 when there is none. EnsureIsUpdated
        /// compares it so the worker never blocks waiting for its own work.
        /// </summary>
        private int updateWorkerId = -1;
        /// <summary>
        /// Lock and signal object for updateEnabled and updateRequest. The worker waits on it, and
        /// requesters pulse it after changing either flag.
        /// </summary>
        private object updateGate = new object();
        /// <summary>
        /// Set by BeginUpdateAssignments and consumed by the worker at the start of a pass. If it
        /// is set again during a pass, the worker abandons that pass and starts over.
        /// </summary>
        private bool updateRequest;

        /// <summary>
        /// Wait gate objects keyed by task. Threads that need a task's assignments block on its
        /// gate until the task is finished or all waiters are released.
        /// </summary>
        private MapBuffer<Task, object> taskUpdateWaitInfo = new MapBuffer<Task, object>();
        /// <summary>
        /// Processor of the pass in progress. It is null outside a pass, in which case
        /// CanUpdateAssignments decides from the allocations themselves.
        /// </summary>
        private AllocationsUpdateProcessor allocationsUpdateProcessor;

        /// <summary>
        /// Builds every manager in dependency order. Exchange and algorithm managers come first,
        /// and the band manager comes before the resource manager that looks up band providers.
        /// Primary managers precede the best/worst-case ones chained to them, and the resource
        /// manager precedes the cost info manager, whose Invalidate reads its table. Card-rate and
        /// rate-modifier managers exist only when the data model supports them, which is why Update
        /// and pricing null-check them.
        /// </summary>
        internal CallaTiaManager(Proposal target)
        {
            Info = new ProposalInfo(target);
            escalationRateBaseDate = target.DataBuffer.EscalationRateBaseDate;
            applyAutogroups = target.DataBuffer.ApplyAutogroups;
            applyResourceAllocations = target.DataBuffer.ApplyResourceAllocations;
            exchangeRateManager = new ExchangeRateManager(this);
            algorithmManager = new AlgorithmManager(this);

            burdenRateManager = new BurdenRateManager(this, null, manager => manager.Proposal.ActualBurdenRateTable);

            bandRateManager = new BandRateManager(this, true, null, manager => manager.Proposal.DataBuffer.ActualBandRateTable,
                manager => manager.Proposal.DataBuffer.DefaultBandRateTable);

            resourceRateManager = new ResourceRateManager(this, true, null, bandRateManager, manager => manager.Proposal.DirectRateTable);

            scheduledRateManager = new ScheduledRateManager(this);
            factorRateManager = new FactorRateManager(this);
            calendarManager = new CalendarManager(this);
            if(DataModel.SupportsRateCard)
                cardRateManager = new CardRateManager(this);
            if(DataModel.SupportsRateModifier)
                rateModifierManager = new RateModifierManager(this);

            capFactorManager = new CapFactorManager(this);
            costInfoManager = new CostInfoManager(this);

            tpeBestCaseBurdenRateManager = new BurdenRateManager(this, burdenRateManager, manager => manager.Proposal.TPEBestCaseActualBurdenRateTable);
            tpeWorstCaseBurdenRateManager = new BurdenRateManager(this, burdenRateManager, manager => manager.Proposal.TPEWorstCaseActualBurdenRateTable);

            tpeBestCaseBandRateManager = new BandRateManager(this, false, bandRateManager,
                SelectBandRateTable(manager => manager.Proposal.DataBuffer.TPEBestCaseActualProviderBandRateTable),
                SelectBandRateTable(manager => manager.Proposal.DataBuffer.TPEBestCaseDefaultProviderBandRateTable));
            tpeWorstCaseBandRateManager = new BandRateManager(this, false, bandRateManager,
                SelectBandRateTable(manager => manager.Proposal.DataBuffer.TPEWorstCaseActualProviderBandRateTable),
                SelectBandRateTable(manager => manager.Proposal.DataBuffer.TPEWorstCaseDefaultProviderBandRateTable));

            tpeBestCaseResourceRateManager = new ResourceRateManager(this, false, resourceRateManager, tpeBestCaseBandRateManager,
                manager => manager.Proposal.TPEBestCaseActualDirectRateTable);
            tpeWorstCaseResourceRateManager = new ResourceRateManager(this, false, resourceRateManager, tpeWorstCaseBandRateManager,
                manager => manager.Proposal.TPEWorstCaseActualDirectRateTable);

            travelRateManager = new TravelRateManager(this);
        }

        /// <summary>
        /// Returns the selector unchanged when rate bands are supported, otherwise a selector that
        /// yields null. In that case the best/worst-case band managers have no tables and their
        /// band lookups come back empty.
        /// </summary>
        private static Func<CallaTiaManager, BandRateTable> SelectBandRateTable(Func<CallaTiaManager, BandRateTable> selector)
        {
            return (DataModel.SupportsRateBand) ? selector : manager => null;
        }

        /// <summary>
        /// Idempotent: the first call marks the instance so change handlers become no-ops, then
        /// stops the worker.
        /// </summary>
        internal void Dispose()
        {
            if(disposed)
                return;

            disposed = true;
            StopUpdateManager();
        }

        /// <summary>
        /// Refreshes the proposal snapshot and every manager and returns the union of their change
        /// flags. Every Update runs even when an earlier one reported a change, because the terms
        /// are combined with the non-short-circuiting OR. A resource rate change also reports
        /// Calendar. The card-rate manager compares the versions of the resource, burden and
        /// exchange managers, so it is evaluated after them.
        /// </summary>
        private CostChangeInfo Update()
        {
            return Info.Update() |
                (exchangeRateManager.Update() ? CostChangeInfo.ExchangeRates : 0) |
                (algorithmManager.Update() ? CostChangeInfo.Algorithm : 0) |
                (burdenRateManager.Update() ? CostChangeInfo.BurdenRates : 0) |
                (bandRateManager.Update() ? CostChangeInfo.BandRates : 0) |
                (resourceRateManager.Update() ? CostChangeInfo.ResourceRates | CostChangeInfo.Calendar : 0) |
                (scheduledRateManager.Update() ? CostChangeInfo.ScheduledRates : 0) |
                (calendarManager.Update() ? CostChangeInfo.Calendar : 0) |
                ((cardRateManager != null && cardRateManager.Update()) ? CostChangeInfo.CardRates : 0) |
                ((rateModifierManager != null && rateModifierManager.Update()) ? CostChangeInfo.RateModifiers : 0) |
                ((travelRateManager.Update()) ? CostChangeInfo.TravelRates : 0);
        }

        public Proposal Proposal
        {
            get { return Info.Proposal; }
        }

        /// <summary>
        /// Starts a new background worker unless one is already enabled. On the first successful
        /// start, the materials collection is read through its property while its backing field is
        /// still null. If that read throws, the enabled flag is rolled back before rethrowing so a
        /// later call can try again. Each start creates a fresh below-normal-priority background
        /// thread and records its id before starting it.
        /// </summary>
        private void StartUpdateManager()
        {
            if(updateEnabled)
                return;

            updateEnabled = true;

            if(!updateStarted)
            {
                if(Proposal.materials == null)
                {
                    try
                    {
                        var test = Proposal.Materials;
                    }
                    catch
                    {
                        updateEnabled = false;
                        throw;
                    }
                }
                
                updateStarted = true;
            }

            var thread = new Thread(UpdateWorker);
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Name = "Proposal Update Worker";
            updateWorkerId = thread.ManagedThreadId;
            thread.Start();

            // Marks every task's assignments stale and raises the first update request for the new
            // worker.
            BeginUpdateAssignments(InvalidateTaskType.All);
        }

        /// <summary>
        /// Clears the enabled flag under updateGate and pulses it, so a worker waiting for a
        /// request wakes, sees the flag and leaves its loop. All per-task waiters are released so
        /// no caller stays blocked on a worker that is going away. The early check runs outside the
        /// lock, so only the first stop after a start does any work.
        /// </summary>
        internal void StopUpdateManager()
        {
            if(!updateEnabled)
                return;

            lock(updateGate)
            {
                updateEnabled = false;
                Monitor.Pulse(updateGate);
                ReleaseTaskUpdateWaiters();
                updateWorkerId = -1;
            }
        }

        /// <summary>
        /// Restarts only a worker that ran before and was stopped; a manager that was never started
        /// stays idle.
        /// </summary>
        internal void ResumeUpdateManager()
        {
            if(updateStarted && !updateEnabled)
                StartUpdateManager();
        }

        /// <summary>
        /// True only when the allocation collection exists and holds at least one allocation.
        /// </summary>
        private bool HasResourceAllocations()
        {
            return Proposal.resourceAllocations != null && Proposal.resourceAllocations.items.Count != 0;
        }

        /// <summary>
        /// Decides whether the calling thread may rebuild a task's assignments itself instead of
        /// waiting for the worker. Capped burden elements always require the worker's two passes.
        /// During a pass, the processor knows whether any queued allocation still targets the task.
        /// Otherwise, when allocations apply to a non-summary task, any allocation item that still
        /// needs an update blocks inline work. When allocations are not applied, or the task is a
        /// summary, only assignments generated by an allocation block it.
        /// </summary>
        private bool CanUpdateAssignments(Task task)
        {
            if(burdenRateManager.HasCappedElements)
                return false;

            if(allocationsUpdateProcessor != null)
                return allocationsUpdateProcessor.IsProcessed(task);

            if(HasResourceAllocations())
            {
                if(applyResourceAllocations && task.DataBuffer.Type != TaskType.Summary)
                {
                    foreach(var item in Proposal.resourceAllocations.items)
                    {
                        if(item.items != null)
                            foreach(var assignmentItem in item.items.items)
                                if(assignmentItem.NeedAssignmentsUpdate())
                                    return false;
                    }
                }
                else
                {
                    foreach(var item in task.resourceAssignments.items)
                        if(item.Source.Type == ResourceAssignmentSourceType.ResourceAllocation)
                            return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Makes sure a collection's assignments are current before the caller reads them. On the
        /// worker thread it returns at once, since the worker is the one producing updates. If no
        /// update is pending and nothing requires the worker, the collection is updated inline in
        /// Full mode and its waiters are released. Otherwise the caller gives up the model gate,
        /// waits on the task's gate, and re-enters the gate with the saved state and context even
        /// if the wait throws.
        /// </summary>
        internal void EnsureIsUpdated(TaskResourceAssignmentCollection target)
        {
            if(updateEnabled && updateWorkerId == Thread.CurrentThread.ManagedThreadId)
                return;

            var task = target.Parent;

            if(!target.IsUpdatePending)
            {
                // Guarantees a worker exists before deciding, because a collection that cannot be
                // updated inline is left to it.
                StartUpdateManager();

                if(CanUpdateAssignments(task))
                {
                    target.Update(DerivativeUpdateMode.Full);
                    EndUpdateAssignments(task);
                    return;
                }
            }

            var context = Workspace.SynchronizationContext.Current;
            var accessGate = Proposal.DataManager.modelGate;

            // The gate's state is saved on release so that re-entering restores it exactly after
            // the wait.
            int state = accessGate.Release();
            try
            {
                WaitTaskUpdate(task);
            }
            finally
            {
                accessGate.Enter(state, context);
            }
        }

        /// <summary>
        /// Closes the task's assignment update. If a wait gate was registered for the task, the
        /// gate is removed and all its waiters are woken.
        /// </summary>
        private void EndUpdateAssignments(Task task)
        {
            task.resourceAssignments.EndUpdate();

            object waitGate;
            if(taskUpdateWaitInfo.Remove(task, out waitGate))
                ReleaseTaskUpdateWaiters(waitGate);
        }

        /// <summary>
        /// Creates the task's gate on first use so later waiters share it. It then blocks without a
        /// timeout until EndUpdateAssignments, a completed pass or StopUpdateManager pulses the
        /// gate.
        /// </summary>
        private void WaitTaskUpdate(Task task)
        {
            object waitGate;
            if(!taskUpdateWaitInfo.TryGetValue(task, out waitGate))
                taskUpdateWaitInfo.Add(task, waitGate = new object());

            lock(waitGate)
                Monitor.Wait(waitGate);
        }

        /// <summary>
        /// Drains every registered gate from the back and pulses each one; used when a pass
        /// completes and when the worker stops.
        /// </summary>
        private void ReleaseTaskUpdateWaiters()
        {
            while(taskUpdateWaitInfo.Count != 0)
            {
                var item = taskUpdateWaitInfo.RemoveFromBack();
                ReleaseTaskUpdateWaiters(item.Value);
            }
        }

        /// <summary>
        /// Wakes every thread waiting on one gate; Monitor.PulseAll requires holding the gate's
        /// lock.
        /// </summary>
        private static void ReleaseTaskUpdateWaiters(object waitGate)
        {
            lock(waitGate)
                Monitor.PulseAll(waitGate);
        }

        /// <summary>
        /// Worker loop: it sleeps on updateGate until a request or a stop, then runs one pass
        /// inside the proposal's synchronization scope. A pass advances a step counter from 0 to
        /// 10. The scope is given up when others wait and the 20 ms slice is spent, and before
        /// re-entering the worker waits on updateGate so a stop or a new request can interrupt. A
        /// new request aborts the pass and the outer loop starts again from step 0, and a stop ends
        /// the thread. Only a pass that completes releases all task waiters and raises the
        /// proposal's change event.
        /// </summary>
        private void UpdateWorker()
        {
            while(true)
            {
                lock(updateGate)
                {
                    // The loop guards against spurious wakeups. The request flag is consumed
                    // before the pass starts, so a request raised during the pass is seen as a
                    // restart.
                    while(updateEnabled && !updateRequest)
                        Monitor.Wait(updateGate);

                    if(!updateEnabled)
                        break;

                    updateRequest = false;
                }

                using(var scope = Proposal.Parent.CreateSynchronizationScope())
                {
                    // The first wait before entering the scope is 400 ms, so requests that arrive
                    // shortly after a trigger restart the pass before any step runs. After a
                    // yield, the wait drops to 20 ms.
                    int waitTimeout = 400;
                    DateTime exitAfter = default(DateTime);

                    GroupsUpdateProcessor groupsUpdateProcessor = null;

                    bool quit = false, restart = false;
                    // With capped burden elements the pass starts in FirstPass mode, otherwise in
                    // mode 0, under which step 7 ends the pass after one round of allocations and
                    // groups.
                    DerivativeUpdateMode calcMode = burdenRateManager.HasCappedElements ? DerivativeUpdateMode.FirstPass : 0;

                    for(int i = 0; ; )
                    {
                        // Before (re)entering the scope, the worker checks for a stop or a new
                        // request, waits briefly on updateGate, and checks again. It checks once
                        // more after the scope is held, since either flag may change while it
                        // blocks.
                        if(!scope.Entered)
                        {
                            lock(updateGate)
                            {
                                if((quit = !updateEnabled) || (restart = updateRequest))
                                    break;

                                Monitor.Wait(updateGate, waitTimeout);

                                if((quit = !updateEnabled) || (restart = updateRequest))
                                    break;
                            }

                            scope.Enter();

                            if(quit = !updateEnabled)
                                break;

                            if(restart = updateRequest)
                                break;

                            // Once entered, the worker may keep the scope for 20 ms before
                            // yielding to waiters.
                            exitAfter = DateTime.UtcNow.AddMilliseconds(20);
                        }

                        bool next = true, quitStep = false;

                        // Steps: 0 resets cap factors; 1 builds the allocation queue; 2 runs
                        // allocations placed before groups; 3 and 4 update group-driven
                        // assignments of regular tasks; 5 runs allocations placed after groups; 6
                        // updates summary tasks; 7 ends the pass unless it is the first of two; 8
                        // and 9 compute cap factors; 10 switches to the second pass.
                        switch(i)
                        {
                            case 0:
                                capFactorManager.Reset();
                                break;

                            case 1:
                                allocationsUpdateProcessor = new AllocationsUpdateProcessor(this, calcMode);
                                break;

                            case 2:
                                // ProcessNext returns true while work remains in the current
                                // phase, so the counter advances only when it reports false. Each
                                // call handles at most one allocation item, which lets the loop
                                // yield between items.
                                next = !allocationsUpdateProcessor.ProcessNext();
                                break;

                            case 3:
                                    groupsUpdateProcessor = new GroupsUpdateProcessor(this, calcMode);
                                break;

                            case 4:
                                // Returns true while tasks of the current kind remain. When the
                                // regular tasks run out the processor switches itself to summary
                                // tasks, so step 6 reuses the same instance.
                                next = !groupsUpdateProcessor.ProcessNext();
                                break;

                            case 5:
                                next = !allocationsUpdateProcessor.ProcessNext();
                                break;

                            case 6:
                                next = !groupsUpdateProcessor.ProcessNext();
                                break;

                            case 7:
                                quitStep = calcMode != DerivativeUpdateMode.FirstPass;
                                break;

                            case 8:
                                capFactorManager.Initialize();
                                break;

                            case 9:
                                next = !capFactorManager.ProcessNext();
                                break;

                            case 10:
                                if (calcMode == DerivativeUpdateMode.FirstPass)
                                {
                                    calcMode = DerivativeUpdateMode.SecondPass;
                                    // Setting i to 1 with next false restarts at step 1 in
                                    // SecondPass mode. Step 0 is not repeated, so the cap factors
                                    // computed in steps 8 and 9 stay in place for the second pass.
                                    i = 1;
                                    next = false;
                                }
                                break;
                        }

                        if(quitStep)
                            break;

                        // A step that reports more work leaves i unchanged and runs again on the
                        // next iteration.
                        if(next && ++i > 10)
                            break;

                        // Yields only when others are waiting for the gate and the 20 ms slice is
                        // used up; the next iteration then waits on updateGate before re-entering.
                        if(scope.Gate.WaiterCount > 0)
                        {
                            if(DateTime.UtcNow >= exitAfter)
                            {
                                scope.Exit();
                                waitTimeout = 20;
                            }
                        }
                    }

                    // Cleared after every pass, including aborted ones, so CanUpdateAssignments
                    // never consults a processor from an abandoned pass.
                    allocationsUpdateProcessor = null;

                    if(quit)
                        break;

                    if(!restart)
                    {
                        ReleaseTaskUpdateWaiters();
                        Proposal.RaiseOnChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Maps a change on one task to an invalidation scope. A summary task whose type did not
        /// change adds no invalidation but still raises an update request. Any other change
        /// invalidates all tasks when allocations are applied and present, since an allocation may
        /// spread over any task; otherwise it invalidates only the summary tasks.
        /// </summary>
        private void BeginUpdateAssignments(Task task, TaskType type, bool typeChanged = false)
        {
            if(!updateEnabled)
                return;

            if(type == TaskType.Summary && !typeChanged)
            {
                BeginUpdateAssignments(InvalidateTaskType.None);
                return;
            }

            BeginUpdateAssignments(applyResourceAllocations && HasResourceAllocations() ?
                InvalidateTaskType.All : InvalidateTaskType.Summary);
        }

        /// <summary>
        /// Invalidates assignment collections in the requested scope and signals the worker. Capped
        /// burden elements widen the scope to all tasks, because cap groups span every task's
        /// assignments. When allocations exist and some invalidation is requested, applied
        /// allocations invalidate every allocation item and widen the scope to all tasks. Unapplied
        /// allocations invalidate only items that still hold assignments, and widen the scope only
        /// if such an item exists. The cap factor reset and the request flag are set together under
        /// updateGate.
        /// </summary>
        private void BeginUpdateAssignments(InvalidateTaskType invalidateType = InvalidateTaskType.All)
        {
            if(!updateEnabled)
                return;

            if(burdenRateManager.HasCappedElements)
                invalidateType = InvalidateTaskType.All;

            if(invalidateType != InvalidateTaskType.None && HasResourceAllocations())
            {
                if(applyResourceAllocations)
                {
                    invalidateType = InvalidateTaskType.All;
                    foreach(var item in Proposal.resourceAllocations.items)
                    {
                        if(item.items != null)
                            foreach(var assignmentItem in item.items.items)
                                assignmentItem.InvalidateAssignments();
                    }
                }
                else
                {
                    foreach(var item in Proposal.resourceAllocations.items)
                    {
                        if(item.items != null)
                            foreach(var assignmentItem in item.items.items)
                                if(assignmentItem.AnyAssignments())
                                {
                                    assignmentItem.InvalidateAssignments();
                                    invalidateType = InvalidateTaskType.All;
                                }
                    }
                }
            }

            if(invalidateType == InvalidateTaskType.All)
            {
                foreach(var task in Proposal.tasks.items)
                    task.resourceAssignments.Invalidate();
            }
            else if(invalidateType == InvalidateTaskType.Summary)
            {
                foreach(var task in Proposal.tasks.summaryItems)
                    task.resourceAssignments.Invalidate();
            }

            lock(updateGate)
            {
                capFactorManager.Reset();
                updateRequest = true;
                Monitor.Pulse(updateGate);
            }
        }

        /// <summary>
        /// Clears the autogroups Modified flag, and invalidates all tasks only when autogroups
        /// apply to this proposal.
        /// </summary>
        internal void OnAutogroupsChanged()
        {
            if(disposed)
                return;

            Proposal.autogroups.SetStateFlags(StateFlags.Modified, false);

            if(applyAutogroups)
                BeginUpdateAssignments(InvalidateTaskType.All);
        }

        /// <summary>
        /// Clears the allocations Modified flag, and invalidates all tasks only when allocations
        /// are applied.
        /// </summary>
        internal void OnResourceAllocationsChanged()
        {
            if(disposed)
                return;

            Proposal.resourceAllocations.SetStateFlags(StateFlags.Modified, false);

            if(applyResourceAllocations)
                BeginUpdateAssignments(InvalidateTaskType.All);
        }

        /// <summary>
        /// Each override handler bumps its version counter and marks the proposal content changed;
        /// a manager comparing that counter rebuilds on its next Update.
        /// </summary>
        internal void OnBurdenRateOverrideChanged()
        {
            burdenRateOverrideVersion++;
            Proposal.ContentChanged();
        }

        internal void OnDirectRateOverrideChanged()
        {
            directRateOverrideVersion++;
            Proposal.ContentChanged();
        }

        /// <summary>
        /// A band override also changes the direct rates built from bands, so it bumps both
        /// counters through OnDirectRateOverrideChanged.
        /// </summary>
        internal void OnBandRateOverrideChanged()
        {
            bandRateOverrideVersion++;
            OnDirectRateOverrideChanged();
        }

        internal void OnScheduledRateOverrideChanged()
        {
            scheduledRateOverrideVersion++;
            Proposal.ContentChanged();
        }

        internal void OnExchangeRateOverrideChanged()
        {
            exchangeRateOverrideVersion++;
            Proposal.ContentChanged();
        }

        internal void OnFactorRateOverrideChanged()
        {
            factorRateOverrideVersion++;
            Proposal.ContentChanged();
        }

        internal void OnTravelRateOverrideChanged()
        {
            travelRateOverrideVersion++;
            Proposal.ContentChanged();
        }

        internal void OnCardRateChanged()
        {
            cardRateVersion++;
            Proposal.ContentChanged();
        }

        /// <summary>
        /// A newly attached task starts with stale assignments, and its type then decides how
        /// widely other tasks are invalidated.
        /// </summary>
        internal void OnAttached(Task source)
        {
            if(disposed)
                return;

            source.resourceAssignments.Invalidate();
            BeginUpdateAssignments(source, source.DataBuffer.Type);
        }

        /// <summary>
        /// Leaves the detached task's own collection alone and picks the invalidation scope from
        /// the type supplied by the caller.
        /// </summary>
        internal void OnDetached(Task source, TaskType type)
        {
            if(disposed)
                return;

            BeginUpdateAssignments(source, type);
        }

        /// <summary>
        /// Drops cached pricing for every assignment of the task when cost-related data changed. It
        /// then invalidates the task's collection, passing the change kind and whether the task
        /// type changed.
        /// </summary>
        internal void OnChanged(Task source, CostChangeInfo costChangeInfo, bool typeChanged)
        {
            if(disposed)
                return;

            if(costChangeInfo != CostChangeInfo.None)
                costInfoManager.Invalidate(source);

            Invalidate(source.resourceAssignments, costChangeInfo, typeChanged);
        }

        /// <summary>
        /// A change in a task's groups only makes its own collection stale; pricing caches are
        /// kept.
        /// </summary>
        internal void OnGroupsChanged(Task source)
        {
            if(disposed)
                return;

            Invalidate(source.resourceAssignments);
        }

        internal void OnAttached(TaskResourceAssignmentCollection source, IResourceAssignment item)
        {
            if(disposed)
                return;

            Invalidate(source);
        }

        /// <summary>
        /// Cached pricing for the removed assignment is dropped before its collection is
        /// invalidated, so the entry cannot be reused.
        /// </summary>
        internal void OnDetached(TaskResourceAssignmentCollection source, IResourceAssignment item)
        {
            if(disposed)
                return;

            costInfoManager.Invalidate(item);
            Invalidate(source);
        }

        /// <summary>
        /// A changed assignment loses its cached pricing, then its collection is invalidated.
        /// </summary>
        internal void OnChanged(TaskResourceAssignmentCollection source, IResourceAssignment item)
        {
            if(disposed)
                return;

            costInfoManager.Invalidate(item);
            Invalidate(source);
        }

        /// <summary>
        /// Skips collections that are updating or already pending, so repeated notifications during
        /// an update do not trigger it again. Detached tasks are only marked stale. For an attached
        /// task with a cost change, a change context is handed to the collection before the update
        /// request and committed only after the request is raised.
        /// </summary>
        private void Invalidate(TaskResourceAssignmentCollection target, CostChangeInfo costChangeInfo = 0, bool taskTypeChanged = false)
        {
            if(target.IsUpdating || target.IsUpdatePending)
                return;

            target.Invalidate();

            var owner = target.Parent;
            if(!owner.StateIs(StateFlags.Attached))
                return;

            var scope = costChangeInfo != CostChangeInfo.None ? new CostInfoChangeContext(costChangeInfo) : null;
            if(scope != null)
                target.OnCostInfoChanged(scope);

            BeginUpdateAssignments(owner, owner.DataBuffer.Type, taskTypeChanged);

            if(scope != null)
                scope.Commit();
        }

        /// <summary>
        /// Public cost entry points hold the proposal's synchronization scope for the whole
        /// computation. ensureValid selects EnsureValid, which may wait for cap factors, or AsIs,
        /// which uses whatever factors exist. This overload sums the spread frames accepted by the
        /// filter, or every frame when the filter is null.
        /// </summary>
        public VALNOTEC.ProPricer.Model.General.CostInfo GetCost(IResourceAssignment source, Func<TimeFrame, bool> periodFilter = null,
            Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
            bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            using(var scope = Proposal.OpenSynchronizationScope())
            {
                return costInfoManager.GetCost(source, periodFilter, currency, burdenBaseInfo,
                ensureValid ? CapFactorExtractMethod.EnsureValid : CapFactorExtractMethod.AsIs, type);
            }
        }

        /// <summary>
        /// Same as the filter overload, using the period's Includes test to pick spread frames.
        /// </summary>
        public VALNOTEC.ProPricer.Model.General.CostInfo GetCost(IResourceAssignment source, TimePeriod period,
            Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
            bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            using(var scope = Proposal.OpenSynchronizationScope())
            {
                return costInfoManager.GetCost(source, period.Includes, currency, burdenBaseInfo,
                ensureValid ? CapFactorExtractMethod.EnsureValid : CapFactorExtractMethod.AsIs, type);
            }
        }

        /// <summary>
        /// Prices only the frames listed in the sparse period.
        /// </summary>
        public VALNOTEC.ProPricer.Model.General.CostInfo GetCost(IResourceAssignment source, SparseTimePeriod period,
            Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
            bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            using(var scope = Proposal.OpenSynchronizationScope())
            {
                return costInfoManager.GetCost(source, period, currency, burdenBaseInfo,
                ensureValid ? CapFactorExtractMethod.EnsureValid : CapFactorExtractMethod.AsIs, type);
            }
        }

        /// <summary>
        /// Prices one frame, which must be at Month to Year granularity.
        /// </summary>
        public VALNOTEC.ProPricer.Model.General.CostInfo GetCost(IResourceAssignment source, TimeFrame period,
            Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
            bool ensureValid = true, EstimateType type = EstimateType.MostLikely)
        {
            using(var scope = Proposal.OpenSynchronizationScope())
            {
                return costInfoManager.GetCost(source, period, currency, burdenBaseInfo,
                ensureValid ? CapFactorExtractMethod.EnsureValid : CapFactorExtractMethod.AsIs, type);
            }
        }

        /// <summary>
        /// Audit details for one frame, computed under the synchronization scope.
        /// </summary>
        public VALNOTEC.ProPricer.Model.General.CostAuditInfo GetCostAuditInfo(IResourceAssignment source, TimeFrame period)
        {
            using(var scope = Proposal.OpenSynchronizationScope())
                return costInfoManager.GetCostAuditInfo(source, period);
        }

        /// <summary>
        /// Builds card rate info for a resource or labor category over one frame, which must be in
        /// the rate card timescale. A resource without a direct rate provider throws
        /// InvalidOperationException, and a category without a rate card element yields null. Rates
        /// set on the card element's period win. Otherwise a resource uses its table rate,
        /// converted into the proposal currency unless it is a cost-type rate, and a category sums
        /// its labor bases' infos by weight. The algorithm then prices one hour.
        /// </summary>
        public CardRateInfo GetRateInfo(IBaseResource target, TimeFrame period)
        {
            if(target == null)
                return null;

            if(period.Unit != cardRateManager.Timescale)
                throw new ArgumentException();

            var resource = target as Resource;
            var category = target as LaborCategory;

            var resourceRateProvider = resource != null ? resourceRateManager.GetProvider(resource) : null;
            if(resource != null && resourceRateProvider == null)
                throw new InvalidOperationException();

            var element = Proposal.RateCardElements.Find(target);
            if(element == null && category != null)
                return null;

            // Only resources carry a burden pool, and the card element's pool wins over the rate
            // table's. Categories get none, so burdenRateProvider is null for them.
            var burdenPool = resource != null ? (element?.DataBuffer.BurdenPool ?? resourceRateProvider.BurdenPool) : null;
            var burdenRateProvider = burdenRateManager.GetProvider(burdenPool);

            var elementPeriod = element?.Periods?.Find(period);

            DequeBuffer<CardRateInfo> laborBaseCardInfo = default(DequeBuffer<CardRateInfo>);
            // Labor bases are used only for a category whose card element has an entry for this
            // frame; each base is priced through the period overload.
            var laborBases = category != null && elementPeriod != null ? elementPeriod.Bases : null;

            if(laborBases != null)
            {
                foreach(var item in laborBases.items)
                    laborBaseCardInfo.Add(GetRateInfo(item));
            }

            var algorithm = algorithmManager.Algorithm;
            var burdenCostElements = algorithm.BurdenCostElements;

            var buffer = algorithm.GetCalculator().CreateBuffer();
            buffer.ContractType = Info.ContractType;
            buffer.FeeBase = Info.FeeBase;
            // The card element's fee wins over the proposal fee; the total-fee element's rate may
            // replace it below.
            buffer.FeeOverride = element != null ? element.ActualFee : Info.Fee;
            buffer.ResourceType = resource?.DataBuffer.Type ?? ResourceType.Labor;
            buffer.ResourceName = resource != null ? resource.DataBuffer.Name : category.DataBuffer.Name;
            buffer.BurdenPoolName = burdenPool?.DataBuffer.Name;
            buffer.ResourceClassName = (resource != null ? resourceRateProvider.ResourceClass :
                category.DataBuffer.ResourceClass)?.DataBuffer.Name;
            buffer.ResourceFields.SetFrom(resourceRateProvider?.Source as IResourceRateTableElement);
            buffer.UseScheduledRates = scheduledRateManager.Table != null;
            buffer.ScheduledRate = null;
            // -1 when there is no resource rate provider, which is the category case.
            buffer.BTLPosition = resourceRateProvider != null ? resourceRateProvider.BTLPosition : (short) -1;
            buffer.Hours = 1d;

            var directRate = elementPeriod?.DataBuffer.DirectRate;
            if(directRate == null)
            {
                if(resource != null)
                {
                    double rateValue = resourceRateProvider.GetRate(period);
                    if(resourceRateProvider.RateType != RateType.Cost)
                        rateValue = exchangeRateManager.Convert(rateValue, resourceRateProvider.Currency,
                            Info.Currency, period);

                    directRate = rateValue;
                }
                else if(elementPeriod != null)
                {
                    // Weighted sum over the bases that produced info; for example, weights 0.6 and
                    // 0.4 with direct rates 50 and 100 give 30 + 40 = 70. If every base returns
                    // null, directRate stays null and becomes 0 below.
                    for(int i = 0; i < laborBaseCardInfo.Count; i++)
                    {
                        if(laborBaseCardInfo[i] != null)
                            directRate = directRate.GetValueOrDefault() + laborBases.items[i].DataBuffer.Weight * laborBaseCardInfo[i].DirectRate;
                    }
                }
            }

            buffer.DirectRate = directRate ?? 0;
            burdenRateProvider?.GetRates(period, buffer.BurdenRate);

            // For each regular burden element, an actual cost on the card period is fixed and
            // flagged as actual. The rate comes from the card period or, failing that, from the
            // weighted sum of the base rates.
            foreach(var costElement in burdenCostElements.Regular)
            {
                var burdenCost = elementPeriod?.DataBuffer.BurdenCosts.Find(costElement.Position).ToNullable();
                if(burdenCost != null)
                {
                    buffer.BurdenCost[costElement.Position] = burdenCost.Value;
                    buffer.BurdenCostIsActual[costElement.Position] = true;
                }

                var burdenRate = elementPeriod?.DataBuffer.BurdenRates.Find(costElement.Position).ToNullable();
                if(burdenRate == null && laborBaseCardInfo.Count > 0)
                {
                    for(int i = 0; i < laborBaseCardInfo.Count; i++)
                    {
                        if(laborBaseCardInfo[i] != null)
                            burdenRate = burdenRate.GetValueOrDefault() + laborBases.items[i].DataBuffer.Weight * laborBaseCardInfo[i].BurdenRate(costElement.Position);
                    }
                }

                // The fee override and the total-fee element's rate are unified: a card rate
                // replaces the fee override, otherwise the fee override becomes the rate.
                if(costElement == algorithm.TotalFeeElement)
                    buffer.FeeOverride = burdenRate ?? (burdenRate = buffer.FeeOverride);

                if(burdenRate != null)
                    buffer.BurdenRate[costElement.TypeSetIndex] = burdenRate.Value;
            }

            buffer.Calculate();

            // Output layout: slot 0 holds the direct rate, slot 1 + TypeSetIndex the rate of each
            // rate-bearing element, and slot 1 + Regular.Count + Position each element's cost.
            var result = new CardRateInfo(burdenCostElements);
            var output = result.buffer;

            output[0] = buffer.DirectRate;
            foreach(var costElement in result.BurdenElements)
            {
                var amount = output[1 + burdenCostElements.Regular.Count + costElement.Position] = buffer.BurdenCost[costElement.Position];
                if(costElement.Type.SupportsRate())
                {
                    // An actual cost reports its effective rate as cost divided by base; for
                    // example, 12 on a base of 100 gives 0.12, and a zero base gives 0 instead of
                    // dividing.
                    output[1 + costElement.TypeSetIndex] = !buffer.BurdenCostIsActual[costElement.Position] ?
                        buffer.BurdenRate[costElement.TypeSetIndex] :
                        buffer.BurdenBase[costElement.TypeSetIndex] != 0 ? amount / buffer.BurdenBase[costElement.TypeSetIndex] : 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Prices one resource rate card period the same way as the resource branch of the other
        /// overload. Period overrides come first, then table rates converted into the proposal
        /// currency for non-cost rate types, then one hour is priced through the algorithm. Returns
        /// null for a period without a resource. The total-fee element defaults to the proposal
        /// fee.
        /// </summary>
        public CardRateInfo GetRateInfo(RateCardPeriodBase source)
        {
            var buffer = source.DataBuffer;

            var resource = buffer.Resource;
            if(resource == null)
                return null;

            var resourceRateProvider = resourceRateManager.GetProvider(resource);
            var burdenPool = buffer.BurdenPool ?? resourceRateProvider.BurdenPool;
            var burdenRateProvider = burdenRateManager.GetProvider(burdenPool);

            var algorithm = algorithmManager.Algorithm;
            var burdenCostElements = algorithm.BurdenCostElements;
            // The frame comes from the owning card period.
            var period = source.Parent.period;

            var calc = algorithm.GetCalculator().CreateBuffer();
            calc.ContractType = Info.ContractType;
            calc.FeeBase = Info.FeeBase;
            calc.ResourceType = resource.DataBuffer.Type;
            calc.ResourceName = resource.DataBuffer.Name;
            calc.BurdenPoolName = burdenPool?.DataBuffer.Name;
            calc.ResourceClassName = resourceRateProvider.ResourceClass?.DataBuffer.Name;
            calc.ResourceFields.SetFrom(resourceRateProvider?.Source as IResourceRateTableElement);
            calc.UseScheduledRates = scheduledRateManager.Table != null;
            calc.ScheduledRate = null;
            calc.BTLPosition = resourceRateProvider.BTLPosition;
            calc.Hours = 1d;

            var directRate = buffer.DirectRate;
            if(directRate == null)
            {
                double rateValue = resourceRateProvider.GetRate(period);
                if(resourceRateProvider.RateType != RateType.Cost)
                    rateValue = exchangeRateManager.Convert(rateValue, resourceRateProvider.Currency,
                        Info.Currency, period);

                directRate = rateValue;
            }

            calc.DirectRate = directRate.Value;
            burdenRateProvider?.GetRates(period, calc.BurdenRate);

            foreach(var costElement in burdenCostElements.Regular)
            {
                var burdenCost = buffer.BurdenCosts.Find(costElement.Position).ToNullable();
                if(burdenCost != null)
                {
                    calc.BurdenCost[costElement.Position] = burdenCost.Value;
                    calc.BurdenCostIsActual[costElement.Position] = true;
                }

                var burdenRate = buffer.BurdenRates.Find(costElement.Position).ToNullable();
                if(costElement == algorithm.TotalFeeElement)
                    calc.FeeOverride = burdenRate ?? (burdenRate = Info.Fee);

                if(burdenRate != null)
                    calc.BurdenRate[costElement.TypeSetIndex] = burdenRate.Value;
            }

            calc.Calculate();

            var result = new CardRateInfo(burdenCostElements);
            var output = result.buffer;

            output[0] = calc.DirectRate;
            foreach(var costElement in result.BurdenElements)
            {
                var amount = output[1 + burdenCostElements.Regular.Count + costElement.Position] = calc.BurdenCost[costElement.Position];
                if(costElement.Type.SupportsRate())
                {
                    output[1 + costElement.TypeSetIndex] = !calc.BurdenCostIsActual[costElement.Position] ?
                        calc.BurdenRate[costElement.TypeSetIndex] :
                        calc.BurdenBase[costElement.TypeSetIndex] != 0 ? amount / calc.BurdenBase[costElement.TypeSetIndex] : 0;
                }
            }

            return result;
        }

        /// <summary>
        /// Internal pricing that takes no synchronization scope and always uses the most likely
        /// estimate; the caller chooses how cap factors are read.
        /// </summary>
        internal VALNOTEC.ProPricer.Model.General.CostInfo GetCostCore(IResourceAssignment source, TimeFrame period,
            Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
            CapFactorExtractMethod cfeMethod = CapFactorExtractMethod.EnsureValid)
        {
            return costInfoManager.GetCost(source, period, currency, burdenBaseInfo, cfeMethod, EstimateType.MostLikely);
        }

        /// <summary>
        /// A rate band, when given, decides the rate type. Otherwise a resource that provides its
        /// own rate type answers directly, and anything else is treated as a Resource and looked up
        /// in the direct rate table. Undefined is returned when there is no resource, no table or
        /// no provider.
        /// </summary>
        internal RateType GetRateType(IBaseResource baseResource, RateBand rateBand)
        {
            if(rateBand != null)
                return GetRateType(rateBand);

            if(baseResource == null || resourceRateManager.Table == null)
                return RateType.Undefined;

            var info = baseResource as IRateTypeProvider;
            if(info != null)
                return info.RateType;

            var provider = resourceRateManager.GetProvider((Resource) baseResource);
            var result = provider != null ? provider.RateType : RateType.Undefined;
            return result;
        }

        /// <summary>
        /// Undefined when there is no band, no band table or no provider for the band.
        /// </summary>
        internal RateType GetRateType(RateBand rateBand)
        {
            if(rateBand == null || bandRateManager.Table == null)
                return RateType.Undefined;

            var bandRateProvider = bandRateManager.GetProvider(rateBand);
            return bandRateProvider != null ? bandRateProvider.RateType : RateType.Undefined;
        }

        /// <summary>
        /// Requires a direct rate provider for the resource, since the lookup result is
        /// dereferenced directly.
        /// </summary>
        internal int GetBTLPosition(Resource resource)
        {
            return resourceRateManager.GetProvider(resource).BTLPosition;
        }

        /// <summary>
        /// Direct rate source for one resource or band: a rate type, plus the currency that GetRate
        /// values are expressed in.
        /// </summary>
        private interface IDirectRateProvider : IRateTypeProvider
        {
            Currency Currency { get; }
            double GetRate(TimeFrame period);
        }

        /// <summary>
        /// Chooses the direct rate source for an estimate type. Most likely uses the band provider
        /// when the assignment has one, else the resource provider. Best-case and worst-case types
        /// use the variant managers; any other type blends most likely, best and worst through
        /// ExpectedValueDirectRateProvider. Returns null without a resource provider.
        /// </summary>
        private IDirectRateProvider GetDirectRateProvider(ResourceRateProvider resourceRateProvider,
            BandRateProvider bandRateProvider, EstimateType type)
        {
            if(resourceRateProvider == null)
                return null;

            if(type == EstimateType.MostLikely)
                return (IDirectRateProvider) bandRateProvider ?? resourceRateProvider;

            if(bandRateProvider != null)
            {
                if(type.IsBestCase())
                    return GetBestCaseProvider(bandRateProvider, resourceRateProvider);

                if(type.IsWorstCase())
                    return GetWorstCaseProvider(bandRateProvider, resourceRateProvider);

                return GetExpectedRateProvider(bandRateProvider,
                    GetBestCaseProvider(bandRateProvider, resourceRateProvider),
                    GetWorstCaseProvider(bandRateProvider, resourceRateProvider));
            }

            if(type.IsBestCase())
                return GetBestCaseProvider(resourceRateProvider);

            if(type.IsWorstCase())
                return GetWorstCaseProvider(resourceRateProvider);

            return GetExpectedRateProvider(resourceRateProvider, GetBestCaseProvider(resourceRateProvider),
                GetWorstCaseProvider(resourceRateProvider));
        }

        /// <summary>
        /// Blends direct rates as (4 × most likely + best + worst) / 6, expressed in the most
        /// likely provider's currency. Reference equality between providers selects a cheaper form
        /// with the same value.
        /// </summary>
        private static class ExpectedValueDirectRateProvider
        {
            /// <summary>
            /// Common base that fixes the rate type and currency the blend reports.
            /// </summary>
            private abstract class Provider : IDirectRateProvider
            {
                public RateType RateType { get; private set; }
                public Currency Currency { get; private set; }
                public abstract double GetRate(TimeFrame period);

                public Provider(RateType rateType, Currency currency)
                {
                    RateType = rateType;
                    Currency = currency;
                }
            }

            /// <summary>
            /// Computes (multiplied × mul + source2) / div, converting each term into the target
            /// currency for the frame.
            /// </summary>
            private class TwoSources : Provider
            {
                private CallaTiaManager priceManager;

                private IDirectRateProvider multiplied;
                private IDirectRateProvider source2;
                private double mul, div;

                public TwoSources(CallaTiaManager priceManager,
                    IDirectRateProvider multiplied, IDirectRateProvider source2, double mul, double div, RateType rateType, Currency currency) : base(rateType, currency)
                {
                    this.priceManager = priceManager;
                    this.multiplied = multiplied;
                    this.source2 = source2;
                    this.mul = mul;
                    this.div = div;
                }

                public override double GetRate(TimeFrame period)
                {
                    double result = (priceManager.exchangeRateManager.Convert(multiplied.GetRate(period) * mul,
                            multiplied.Currency, Currency, period) +
                        priceManager.exchangeRateManager.Convert(source2.GetRate(period),
                            source2.Currency, Currency, period)) / div;

                    return result;
                }
            }

            /// <summary>
            /// Primary is weighted 4; best and worst are converted into the primary currency before
            /// they are added.
            /// </summary>
            private class ThreeSources : Provider
            {
                private CallaTiaManager priceManager;
                private IDirectRateProvider primary;
                private IDirectRateProvider best;
                private IDirectRateProvider worst;

                public ThreeSources(CallaTiaManager priceManager,
                    IDirectRateProvider primary, IDirectRateProvider best, IDirectRateProvider worst) : base(primary.RateType, primary.Currency)
                {
                    this.priceManager = priceManager;
                    this.primary = primary;
                    this.best = best;
                    this.worst = worst;
                }

                public override double GetRate(TimeFrame period)
                {
                    double result = (primary.GetRate(period) * 4 +
                        priceManager.exchangeRateManager.Convert(best.GetRate(period),
                            best.Currency, primary.Currency, period) +
                        priceManager.exchangeRateManager.Convert(worst.GetRate(period),
                            worst.Currency, primary.Currency, period)) / 6;

                    return result;
                }
            }

            /// <summary>
            /// When all three are identical, the primary itself is returned. If primary equals
            /// best, (5p + w) / 6 equals (4p + p + w) / 6, and the same holds when primary equals
            /// worst. If best equals worst, (0.5b + p) / 1.5 equals (4p + 2b) / 6; for example, p =
            /// 90 and b = w = 60 give (30 + 90) / 1.5 = 80.
            /// </summary>
            public static IDirectRateProvider GetProvider(CallaTiaManager priceManager,
                IDirectRateProvider primary, IDirectRateProvider best, IDirectRateProvider worst)
            {
                if(primary == best && best == worst)
                    return primary;

                if(primary == best)
                    return new TwoSources(priceManager, primary, worst, 5, 6, primary.RateType, primary.Currency);
                if(primary == worst)
                    return new TwoSources(priceManager, primary, best, 5, 6, primary.RateType, primary.Currency);
                if(best == worst)
                    return new TwoSources(priceManager, best, primary, 0.5, 1.5, primary.RateType, primary.Currency);

                return new ThreeSources(priceManager, primary, best, worst);
            }
        }

        private IDirectRateProvider GetExpectedRateProvider(IDirectRateProvider mostLikely, IDirectRateProvider best, IDirectRateProvider worst)
        {
            return ExpectedValueDirectRateProvider.GetProvider(this, mostLikely, best, worst);
        }

        /// <summary>
        /// Variant lookup for band-rated assignments. It tries the variant band provider first,
        /// then the variant resource provider if its rate type has the same cost or non-cost kind
        /// as the band. If neither exists it returns the primary band provider, so a missing
        /// variant falls back to the most likely rate.
        /// </summary>
        private static IDirectRateProvider GetProvider(BandRateManager bandRateManager,
            BandRateProvider bandRateProvider, ResourceRateManager resourceRateManager, ResourceRateProvider resourceRateProvider)
        {
            IDirectRateProvider provider;
            return bandRateManager.GetProvider(bandRateProvider) ??
                ((provider = resourceRateManager.GetProvider(resourceRateProvider, bandRateProvider.RateType)) != null ? provider : bandRateProvider);
        }

        /// <summary>
        /// Returns the variant resource provider of the matching rate kind, or the primary provider
        /// itself; returning the same instance lets the expected-value blend collapse.
        /// </summary>
        private static IDirectRateProvider GetProvider(ResourceRateManager resourceRateManager,
            ResourceRateProvider resourceRateProvider)
        {
            return resourceRateManager.GetProvider(resourceRateProvider,
                resourceRateProvider.RateType) ?? resourceRateProvider;
        }

        /// <summary>
        /// Binds the generic lookups to the best-case managers; the worst-case helpers below do the
        /// same with the worst-case ones.
        /// </summary>
        private IDirectRateProvider GetBestCaseProvider(BandRateProvider bandRateProvider, ResourceRateProvider resourceRateProvider)
        {
            return GetProvider(tpeBestCaseBandRateManager, bandRateProvider,
                tpeBestCaseResourceRateManager, resourceRateProvider);
        }

        private IDirectRateProvider GetWorstCaseProvider(BandRateProvider bandRateProvider, ResourceRateProvider resourceRateProvider)
        {
            return GetProvider(tpeWorstCaseBandRateManager, bandRateProvider,
                tpeWorstCaseResourceRateManager, resourceRateProvider);
        }

        private IDirectRateProvider GetBestCaseProvider(ResourceRateProvider resourceRateProvider)
        {
            return GetProvider(tpeBestCaseResourceRateManager, resourceRateProvider);
        }

        private IDirectRateProvider GetWorstCaseProvider(ResourceRateProvider resourceRateProvider)
        {
            return GetProvider(tpeWorstCaseResourceRateManager, resourceRateProvider);
        }

        /// <summary>
        /// Fills the caller's array with one rate per burden element for a frame.
        /// </summary>
        private interface IBurdenRateProvider
        {
            void GetRates(TimeFrame period, double[] values);
        }

        /// <summary>
        /// Element-wise version of the direct-rate blend.
        /// </summary>
        private static class ExpectedValueBurdenRateProvider
        {
            /// <summary>
            /// Primary fills values and is scaled by 4, best and worst are added through a scratch
            /// buffer, and the sum is divided by 6. The scratch buffer is allocated on first use
            /// with the caller's array length and reused, so callers must always pass arrays of
            /// that length.
            /// </summary>
            private class ThreeSources : IBurdenRateProvider
            {
                private double[] buffer;

                public IBurdenRateProvider Primary;
                public IBurdenRateProvider Source2;
                public IBurdenRateProvider Source3;

                public void GetRates(TimeFrame period, double[] values)
                {
                    Primary.GetRates(period, values);
                    Multiply(values, 4);

                    if(buffer == null)
                        buffer = new double[values.Length];

                    Source2.GetRates(period, buffer);
                    Add(values, buffer);

                    Source3.GetRates(period, buffer);
                    Add(values, buffer);

                    Divide(values, 6);
                }
            }

            /// <summary>
            /// Computes (Multiplied × Mul + Source2) / Div element by element, reusing a scratch
            /// buffer sized by the first call.
            /// </summary>
            private class TwoSources : IBurdenRateProvider
            {
                private double[] buffer;

                public IBurdenRateProvider Multiplied;
                public IBurdenRateProvider Source2;
                public double Mul;
                public double Div;

                public void GetRates(TimeFrame period, double[] values)
                {
                    Multiplied.GetRates(period, values);
                    Multiply(values, Mul);

                    if(buffer == null)
                        buffer = new double[values.Length];

                    Source2.GetRates(period, buffer);

                    Add(values, buffer);
                    Divide(values, Div);
                }
            }

            private static void Add(double[] target, double[] source)
            {
                for(int i = 0; i < target.Length; i++)
                    target[i] += source[i];
            }

            private static void Multiply(double[] values, double factor)
            {
                for(int i = 0; i < values.Length; i++)
                    values[i] *= factor;
            }

            private static void Divide(double[] values, double factor)
            {
                for(int i = 0; i < values.Length; i++)
                    values[i] /= factor;
            }

            /// <summary>
            /// Applies the same collapsing rules as the direct-rate blend; reference equality is
            /// what triggers them.
            /// </summary>
            public static IBurdenRateProvider GetProvider(IBurdenRateProvider primary, IBurdenRateProvider best, IBurdenRateProvider worst)
            {
                if(primary == best && best == worst)
                    return primary;

                if(primary == best)
                    return new TwoSources { Multiplied = primary, Mul = 5, Source2 = worst, Div = 6 };
                if(primary == worst)
                    return new TwoSources { Multiplied = primary, Mul = 5, Source2 = best, Div = 6 };
                if(best == worst)
                    return new TwoSources {Multiplied = best, Mul = 0.5, Source2 = primary, Div = 1.5 };

                return new ThreeSources { Primary = primary, Source2 = best, Source3 = worst };
            }
        }

        /// <summary>
        /// Best and worst case use the variant burden table for the primary's pool and fall back to
        /// the primary provider, while Expected blends all three. A null primary yields null, and
        /// any other estimate type throws.
        /// </summary>
        private IBurdenRateProvider GetBurdenRateProvider(BurdenRateProvider primary, EstimateType type)
        {
            if(primary == null)
                return null;

            switch(type)
            {
                case EstimateType.MostLikely:
                    return primary;

                case EstimateType.BestCase:
                    return tpeBestCaseBurdenRateManager.GetProvider(primary.BurdenPool) ?? primary;

                case EstimateType.WorstCase:
                    return tpeWorstCaseBurdenRateManager.GetProvider(primary.BurdenPool) ?? primary;

                case EstimateType.Expected:
                    return ExpectedValueBurdenRateProvider.GetProvider(primary,
                        tpeBestCaseBurdenRateManager.GetProvider(primary.BurdenPool) ?? primary,
                        tpeWorstCaseBurdenRateManager.GetProvider(primary.BurdenPool) ?? primary);

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Compares only the unit and the fiscal offset.
        /// </summary>
        private static bool TimescaleInfoEquals(TimescaleInfo x, TimescaleInfo y)
        {
            return x.Unit == y.Unit && x.FiscalOffset == y.FiscalOffset;
        }

        /// <summary>
        /// Walks the proposal's regular tasks, then its summary tasks, updating each stale
        /// assignment collection in the pass's mode.
        /// </summary>
        private class GroupsUpdateProcessor
        {
            private CallaTiaManager owner;
            private TaskType taskType;
            /// <summary>
            /// Index into the current list; reset to 0 when the walk moves from regular to summary
            /// tasks.
            /// </summary>
            private int position;
            private DerivativeUpdateMode updateMode;

            public GroupsUpdateProcessor(CallaTiaManager owner, DerivativeUpdateMode updateMode)
            {
                this.owner = owner;
                this.taskType = TaskType.Regular;
                this.updateMode = updateMode;
            }

            private Proposal Proposal
            { get { return owner.Proposal; } }

            /// <summary>
            /// Skips tasks that need nothing until one collection is actually updated or the
            /// current list ends. Returns true after an update and false once the list is finished,
            /// which the worker treats as the end of the step.
            /// </summary>
            public bool ProcessNext()
            {
                bool next = false;
                bool stepCompleted;

                while(!(stepCompleted = CheckStepCompleted()) && !next)
                    next = ProcessNextTask();

                return !stepCompleted;
            }

            /// <summary>
            /// Reports the end of the current list. At the end of the regular list it also switches
            /// to summary tasks, so the next call starts on them; at the end of the summary list it
            /// stays there and keeps reporting completion.
            /// </summary>
            private bool CheckStepCompleted()
            {
                if(position >= (taskType == TaskType.Regular ? Proposal.tasks.items.Count : Proposal.tasks.summaryItems.Count))
                {
                    if(taskType == TaskType.Regular)
                    {
                        taskType = TaskType.Summary;
                        position = 0;
                    }

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Summary tasks also appear in the regular list and are skipped there, since they get
            /// their own walk. A collection is ended here only outside the first pass, and only
            /// when no queued allocation still targets the task; otherwise allocation processing or
            /// the second pass ends it.
            /// </summary>
            private bool ProcessNextTask()
            {
                var task = taskType == TaskType.Regular ? Proposal.tasks.items[position++] : Proposal.tasks.summaryItems.GetAt(position++);
                if(taskType == TaskType.Regular && task.DataBuffer.Type == TaskType.Summary)
                    return false;

                var target = task.resourceAssignments;
                if(target.IsUpdatedOrUpdating())
                    return false;

                target.Update(updateMode);

                if(updateMode != DerivativeUpdateMode.FirstPass &&
                    (taskType == TaskType.Summary || owner.allocationsUpdateProcessor.IsProcessed(task)))
                {
                    owner.EndUpdateAssignments(task);
                }

                return true;
            }
        }

        /// <summary>
        /// Queues the allocation items whose generated assignments need recomputing, then processes
        /// the queue one item per call: before-groups items first, after-groups items later. It
        /// also counts, per target task, how many queued items still write into the task, so other
        /// code can tell when a task's assignments are final.
        /// </summary>
        private class AllocationsUpdateProcessor
        {
            private CallaTiaManager owner;
            private ResourceAllocationCollection allocations;
            private TargetTaskSet targetTasks;

            /// <summary>
            /// Ordered set of target tasks: Empty, Full holding the non-summary tasks, or Filtered
            /// holding ascending indexes into a Full set. Remove returns the set to use afterwards,
            /// which may be a new object.
            /// </summary>
            [DebuggerDisplay("Count = {Count}")]
            private class TargetTaskSet
            {
                /// <summary>
                /// Shared empty set; every member except Remove and MakeImmutable answers as for
                /// zero tasks.
                /// </summary>
                public static readonly TargetTaskSet Empty = new TargetTaskSet();

                protected TargetTaskSet()
                { }

                /// <summary>
                /// Never changes after creation; removing a task produces a Filtered copy.
                /// </summary>
                private sealed class Full : TargetTaskSet
                {
                    private SetBuffer<Task> items;

                    public Full(SetBuffer<Task> items)
                    {
                        this.items = items;
                    }

                    public override int Count
                    {
                        get { return items.Count; }
                    }

                    public override Task this[int position]
                    {
                        get { return items.GetAt(position); }
                    }

                    public override int GetIndex(int position)
                    {
                        return position;
                    }

                    public override int GetPosition(Task task)
                    {
                        return items.IndexOf(task);
                    }

                    /// <summary>
                    /// Removing the only task yields Empty.
                    /// </summary>
                    public override TargetTaskSet Remove(Task task)
                    {
                        if(Count == 1)
                            return Empty;

                        return new Filtered(this, Remove(this, task));
                    }
                }

                /// <summary>
                /// Indexes stay ascending because each removal keeps the order of the remaining
                /// ones, which is what lets GetPosition binary-search them.
                /// </summary>
                private sealed class Filtered : TargetTaskSet
                {
                    private Full fullSet;
                    private DequeBuffer<int> indexes;
                    /// <summary>
                    /// Set once the set is stored in the selection cache; removals then copy
                    /// instead of editing indexes shared by other allocation items.
                    /// </summary>
                    private bool immutable;

                    public Filtered(Full fullSet, int[] indexes)
                    {
                        this.fullSet = fullSet;
                        this.indexes = new DequeBuffer<int>(indexes, true);
                    }

                    public override void MakeImmutable()
                    {
                        immutable = true;
                    }

                    public override int Count
                    {
                        get { return indexes.Count; }
                    }

                    public override Task this[int position]
                    {
                        get { return fullSet[GetIndex(position)]; }
                    }

                    public override int GetIndex(int position)
                    {
                        return indexes[position];
                    }

                    /// <summary>
                    /// Maps a task to its position in this filtered set, or -1 when the task is not
                    /// in the Full set or was filtered out.
                    /// </summary>
                    public override int GetPosition(Task task)
                    {
                        int i = fullSet.GetPosition(task);
                        return i < 0 || !indexes.BinarySearch(i, out i) ? -1 : i;
                    }

                    public override TargetTaskSet Remove(Task task)
                    {
                        if(Count == 1)
                            return Empty;

                        if(immutable)
                            return new Filtered(fullSet, Remove(this, task));

                        indexes.RemoveAt(GetPosition(task));
                        return this;
                    }
                }

                /// <summary>
                /// Collects the non-summary tasks into a set sized to the total minus the summary
                /// count, stopping once that many are found. Returns Empty when there are none.
                /// </summary>
                public static TargetTaskSet Create(Proposal proposal)
                {
                    var temp = new SetBuffer<Task>(proposal.Tasks.items.Count - proposal.tasks.summaryItems.Count);
                    if(temp.Capacity != 0)
                    {
                        foreach(var task in proposal.Tasks.items)
                        {
                            if(task.DataBuffer.Type != TaskType.Summary)
                            {
                                temp.Add(task);

                                if(temp.Count == temp.Capacity)
                                    break;
                            }
                        }
                    }

                    if(temp.Count == 0)
                        return Empty;

                    return new Full(temp);
                }

                public virtual void MakeImmutable()
                { }

                public virtual int Count
                { get { return 0; } }

                public virtual Task this[int position]
                { get { throw new IndexOutOfRangeException(); } }

                public virtual int GetIndex(int position)
                { throw new IndexOutOfRangeException(); }

                public virtual int GetPosition(Task task)
                { return -1; }

                public virtual TargetTaskSet Remove(Task task)
                { throw new KeyNotFoundException(); }

                /// <summary>
                /// Builds the full-set indexes of every member except the task's position; for
                /// example, indexes [0, 2, 5] without position 1 give [0, 5].
                /// </summary>
                private static int[] Remove(TargetTaskSet sourceSet, Task task)
                {
                    var i = sourceSet.GetPosition(task);
                    var indexes = new int[sourceSet.Count - 1];

                    for(int j = 0; j < indexes.Length; j++)
                        indexes[j] = sourceSet.GetIndex(j < i ? j : j + 1);

                    return indexes;
                }
            }

            /// <summary>
            /// Per queued allocation item: its spread and effective period, its currency, the total
            /// to allocate for MonthToTotal, and the tasks it spreads over.
            /// </summary>
            private struct ItemInfo
            {
                public ResourceAllocationItem Item;
                public SpreadInfo Spread;
                public TimePeriod Period;
                public Currency Currency;
                public double Amount;
                public TargetTaskSet Tasks;
            }

            /// <summary>
            /// Maps a task selection to its filtered set and lives only while the constructor
            /// queues items, so items with the same selection share one filtered set.
            /// </summary>
            private VALNOTEC.Core.Collections.MapBuffer<TaskSelection, TargetTaskSet> taskSelectionCache;
            /// <summary>
            /// Indexed by position in the Full set: the number of queued items still targeting each
            /// task.
            /// </summary>
            private int[] taskUpdateCount;
            /// <summary>
            /// Before-groups items sit at the front in their original order, after-groups items
            /// behind them.
            /// </summary>
            private DequeBuffer<ItemInfo> updateQueue;
            /// <summary>
            /// Number of before-groups items queued.
            /// </summary>
            private int beforeGroupsUpdateCount;
            /// <summary>
            /// Items left in the current phase.
            /// </summary>
            private int updateCount;
            private ResourceAllocationPosition updatePosition;
            private DerivativeUpdateMode updateMode;

            private Proposal Proposal
            { get { return owner.Proposal; } }

            private Currency CostCurrency
            { get { return owner.Info.Currency; } }

            /// <summary>
            /// IsCompleted starts true, so every early return leaves a processor that reports all
            /// tasks processed. Without allocations nothing happens. When allocations are not
            /// applied, every item's generated assignments are cleared. Only items that need an
            /// update are queued, and an item that cannot be queued is cleared instead.
            /// </summary>
            public AllocationsUpdateProcessor(CallaTiaManager owner, DerivativeUpdateMode updateMode)
            {
                this.owner = owner;
                this.updateMode = updateMode;

                IsCompleted = true;

                allocations = Proposal.resourceAllocations;

                if(allocations == null || allocations.items.Count == 0)
                    return;

                if(!owner.applyResourceAllocations)
                {
                    ClearAssignments();
                    return;
                }

                foreach(var resourceAllocation in allocations.items)
                {
                    var items = resourceAllocation.items;
                    if(items != null)
                    {
                        foreach(var item in items.items)
                        {
                            if(item.NeedAssignmentsUpdate())
                            {
                                // The target set is built lazily, only once some item needs work;
                                // with no non-summary tasks, all allocation output is cleared.
                                if(targetTasks == null)
                                {
                                    targetTasks = TargetTaskSet.Create(Proposal);
                                    if(targetTasks.Count == 0)
                                    {
                                        ClearAssignments();
                                        return;
                                    }

                                    taskSelectionCache = new MapBuffer<TaskSelection, TargetTaskSet>();
                                }

                                if(!EnqueueUpdate(item))
                                    ClearAssignments(item);
                            }
                        }
                    }
                }

                // Dropped after queuing so the cached sets are not kept for the rest of the pass.
                taskSelectionCache = null;

                if(updateQueue.Count == 0)
                    return;

                // Before-groups items were pushed at the front, so they sit in reverse order, and
                // swapping the first beforeGroupsUpdateCount entries restores enumeration order.
                // For example, A, B, C are queued as C, B, A and swapped back to A, B, C.
                if(beforeGroupsUpdateCount != 0)
                {
                    for(int left = 0, right = beforeGroupsUpdateCount - 1; left < right; left++, right--)
                    {
                        var item = updateQueue[left];
                        updateQueue[left] = updateQueue[right];
                        updateQueue[right] = item;
                    }
                }

                updatePosition = ResourceAllocationPosition.BeforeGroups;
                updateCount = beforeGroupsUpdateCount;
                IsCompleted = false;
            }

            /// <summary>
            /// Returns false when the item has nothing to allocate: no defined period, a zero
            /// MonthToTotal amount, no selected tasks, or no selected task whose period overlaps
            /// the item's. Otherwise it bumps the pending count of each remaining task and queues
            /// the item according to its allocation's position.
            /// </summary>
            private bool EnqueueUpdate(ResourceAllocationItem item)
            {
                var info = new ItemInfo { Item = item, Spread = item.Spread };

                info.Period = info.Spread.GetEffectivePeriodInternal();
                if(!info.Period.IsDefined)
                    return false;

                info.Currency = item.ResourceAssignmentInfo.GetActualCurrency();

                TargetTaskSet targetTasks;
                if(item.DataBuffer.AllocationMethod == ResourceAllocationMethod.MonthToTotal)
                {
                    info.Amount = GetAmount(ref info);
                    if(info.Amount == 0)
                        return false;
                }

                targetTasks = info.Tasks = GetTargetTasks(item.DataBuffer.TaskSelection);
                if(targetTasks.Count == 0)
                    return false;

                // Iterates the unmodified selection while removing from info.Tasks. Full and
                // cached sets return a new object on removal, so the set being iterated is not
                // changed under the loop.
                for(int index = 0; index < targetTasks.Count; index++)
                {
                    var task = targetTasks[index];
                    if(!((bool) info.Period.Intersect(task.DataBuffer.Period)))
                        info.Tasks = info.Tasks.Remove(task);
                }

                if(info.Tasks.Count == 0)
                    return false;

                // Sized to the Full set, because GetIndex maps each member back to its Full index.
                if(taskUpdateCount == null)
                    taskUpdateCount = new int[this.targetTasks.Count];

                for(int index = 0; index < info.Tasks.Count; index++)
                    taskUpdateCount[info.Tasks.GetIndex(index)]++;

                if(item.Parent.DataBuffer.Position == ResourceAllocationPosition.AfterGroups)
                    updateQueue.AddToBack(info);
                else
                {
                    updateQueue.AddToFront(info);
                    beforeGroupsUpdateCount++;
                }

                return true;
            }

            /// <summary>
            /// A null selection targets every non-summary task. Otherwise the selection's filter is
            /// applied once per distinct selection, and the result is frozen and cached.
            /// </summary>
            private TargetTaskSet GetTargetTasks(TaskSelection selection)
            {
                if(selection == null)
                    return targetTasks;

                TargetTaskSet result;
                if(!taskSelectionCache.TryGetValue(selection, out result))
                {
                    var filter = selection.GetFilter();
                    result = targetTasks;

                    for(int i = 0; i < targetTasks.Count; i++)
                    {
                        var task = targetTasks[i];
                        if(!filter(task))
                            result = result.Remove(task);
                    }

                    result.MakeImmutable();
                    taskSelectionCache.Add(selection, result);
                }

                return result;
            }

            /// <summary>
            /// False only while queued items remain to be processed.
            /// </summary>
            public bool IsCompleted { get; private set; }

            /// <summary>
            /// True when the processor is done, nothing was queued, the task is not a target, or
            /// the task's pending count has reached zero.
            /// </summary>
            public bool IsProcessed(Task task)
            {
                if(IsCompleted || taskUpdateCount == null)
                    return true;

                // On the Full set, a position equals the index used by taskUpdateCount.
                int index = targetTasks.GetPosition(task);
                return index < 0 || taskUpdateCount[index] == 0;
            }

            /// <summary>
            /// Handles one queued item and returns true while more remain in the current phase. At
            /// the end of the before-groups phase it switches to after-groups with the rest of the
            /// queue and returns false, so the worker moves on to groups. At the end of the
            /// after-groups phase it marks itself completed.
            /// </summary>
            public bool ProcessNext()
            {
                if(IsCompleted)
                    return false;

                if(updateCount != 0)
                {
                    updateCount--;
                    UpdateAssignments(updateQueue.Dequeue(), updateMode);
                }

                if(updateCount != 0)
                    return true;

                if(updatePosition == ResourceAllocationPosition.AfterGroups)
                    IsCompleted = true;
                else
                {
                    updatePosition = ResourceAllocationPosition.AfterGroups;
                    IsCompleted = (updateCount = updateQueue.Count) == 0;
                }

                return false;
            }

            /// <summary>
            /// Clears the generated assignments of every item of every allocation.
            /// </summary>
            private void ClearAssignments()
            {
                foreach(var resourceAllocation in allocations.items)
                {
                    var items = resourceAllocation.items;
                    if(items != null)
                        foreach(var item in items.items)
                            ClearAssignments(item);
                }
            }

            /// <summary>
            /// Resets the item's allocation info and empties its generated assignments inside an
            /// update bracket. The bracket is skipped when the collection is already current and
            /// empty.
            /// </summary>
            private static void ClearAssignments(ResourceAllocationItem item)
            {
                item.ClearAllocationInfo();

                var target = item.resourceAssignments;
                if(target.IsUpdated && target.items.Count == 0)
                    return;

                target.BeginUpdate();
                target.Clear();
                target.EndUpdate();
            }

            /// <summary>
            /// Recomputes one allocation item's generated assignments. Base amounts are gathered
            /// per target task and frame from the qualifying assignments, then scaled to the item's
            /// amounts, either once overall (MonthToTotal) or frame by frame (MonthToMonth). Each
            /// task then receives its scaled amounts, or loses its generated assignment when it has
            /// no base. In the first pass the collection's update stays open; the second pass
            /// continues it and ends it.
            /// </summary>
            private void UpdateAssignments(ItemInfo target, DerivativeUpdateMode updateMode)
            {
                var item = target.Item;

                item.ClearAllocationInfo();

                var allocationAssignments = item.resourceAssignments;

                // The second pass reuses the update bracket opened, and the stale entries removed,
                // during the first pass.
                if(updateMode != DerivativeUpdateMode.SecondPass)
                {
                    allocationAssignments.BeginUpdate();

                    // Runs backwards so removals do not shift entries not yet visited; it drops
                    // assignments to tasks the item no longer targets.
                    for(int i = allocationAssignments.items.Count - 1; i >= 0; i--)
                    {
                        if(target.Tasks.GetPosition(allocationAssignments.items.GetAt(i).Task) < 0)
                            allocationAssignments.Remove(i);
                    }
                }

                var timescale = owner.Proposal.Timescale;
                var period = owner.Proposal.ToTimescaledPeriodInternal(target.Period);
                var startDate = period.Start.Value;
                int duration = period.Duration;
                var allocationMethod = item.DataBuffer.AllocationMethod;

                DequeBuffer<ICoreResourceAssignment>[] tasksBaseAssignments = null;
                AmountBuffer[] taskAllocationAmountInfo = null;
                // The Hours base level measures base amounts at the hours-units level but counts
                // only assignments with hourly rates.
                bool hours = item.DataBuffer.BaseLevel == ResourceAllocationBaseLevel.Hours;
                int baseLevel = hours ? ResourceAllocationBaseLevel.HoursUnitsCost : item.DataBuffer.BaseLevel;

                double totalAmount = 0;
                double[] totalMonthlyAmounts = allocationMethod == ResourceAllocationMethod.MonthToMonth ? new double[duration] : null;

                for(int taskIndex = 0; taskIndex < target.Tasks.Count; taskIndex++)
                {
                    var task = target.Tasks[taskIndex];
                    var baseAssignments = default(DequeBuffer<ICoreResourceAssignment>);
                    var baseAmounts = default(AmountBuffer);

                    foreach(var assignment in task.resourceAssignments.items)
                    {
                        if(!IsBaseAssignment(assignment, item))
                            continue;

                        if(hours && assignment.Info.RateType != RateType.Hours)
                            continue;

                        var assignmentSpread = assignment.Spread;
                        // Assignments whose amounts are stated at a level above the base level are
                        // not used as a base.
                        if(assignmentSpread.AmountLevel > baseLevel)
                            continue;

                        int periodCount = 0;

                        foreach(var amount in assignmentSpread.GetIterator(period))
                        {
                            // Offset of the frame from the period start, used as the month index
                            // into totalMonthlyAmounts.
                            int timeInterval = amount.Key - startDate;
                            // First-pass base amounts ignore cap factors, which are computed only
                            // after that pass; the second pass requires valid ones.
                            double baseAmount = GetBaseAmount(assignment, amount, baseLevel,
                                updateMode == DerivativeUpdateMode.FirstPass ?
                                CapFactorExtractMethod.Ignore : CapFactorExtractMethod.EnsureValid);

                            baseAmounts.Add(amount.Key, baseAmount);

                            if(allocationMethod == ResourceAllocationMethod.MonthToTotal)
                                totalAmount += baseAmount;
                            else
                                totalMonthlyAmounts[timeInterval] += baseAmount;

                            periodCount++;
                        }

                        // An assignment counts as a base only if the window yielded at least one
                        // frame.
                        if(periodCount != 0)
                            baseAssignments.Add(assignment);
                    }

                    if(baseAmounts.Count == 0)
                        continue;

                    if(tasksBaseAssignments == null)
                    {
                        tasksBaseAssignments = new DequeBuffer<ICoreResourceAssignment>[target.Tasks.Count];
                        taskAllocationAmountInfo = new AmountBuffer[target.Tasks.Count];
                    }

                    tasksBaseAssignments[taskIndex] = baseAssignments;
                    taskAllocationAmountInfo[taskIndex] = baseAmounts;
                }

                // With no base at all, or a zero MonthToTotal base, the item produces no
                // assignments.
                if(tasksBaseAssignments == null || (allocationMethod == ResourceAllocationMethod.MonthToTotal && totalAmount == 0))
                    allocationAssignments.Clear();
                else
                {
                    // MonthToTotal applies one factor to all frames; for example, 1000 to allocate
                    // over a base of 4000 gives 0.25, which is also stored on the item.
                    if(allocationMethod == ResourceAllocationMethod.MonthToTotal)
                        ApplyFactor(taskAllocationAmountInfo, item.totalAllocationFactor = target.Amount / totalAmount);
                    else
                    {
                        // Frames are visited from last to first. A frame with a zero base cannot
                        // carry its amount, so the amount is carried and the frame is removed from
                        // every task's buffer. The carried sum goes to the next later frame with a
                        // base, or to the last such frame for frames after it. For example, bases
                        // [0, 10, 0, 20] and amounts [5, 6, 7, 8] give frame 3 the amount 15,
                        // factor 0.75, and frame 1 the amount 11, factor 1.1.
                        int prevIndex = -1;
                        double? carryOver = null;

                        for(int dif = totalMonthlyAmounts.Length - 1; dif >= 0; dif--)
                        {
                            var dur = startDate + dif;
                            var allocateAmount = GetAmount(ref target, dur);

                            if(totalMonthlyAmounts[dif] == 0)
                            {
                                carryOver = carryOver.Add(allocateAmount);
                                Remove(taskAllocationAmountInfo, dur);
                            }
                            else
                            {
                                // The later based frame's factor is applied only now, once every
                                // zero-base frame before it has added to its carried amount.
                                if(prevIndex >= 0)
                                    ApplyFactor(item, taskAllocationAmountInfo, startDate + prevIndex, carryOver, totalMonthlyAmounts[prevIndex]);
                                else
                                    allocateAmount = allocateAmount.Add(carryOver);

                                prevIndex = dif;
                                carryOver = allocateAmount;
                            }
                        }

                        // Applies the earliest based frame, which has also absorbed any leading
                        // zero-base frames.
                        if(prevIndex >= 0)
                            ApplyFactor(item, taskAllocationAmountInfo, startDate + prevIndex, carryOver, totalMonthlyAmounts[prevIndex]);
                    }

                    // Tasks whose base yielded nothing have an empty base list, so their generated
                    // assignment is removed.
                    for(int taskIndex = 0; taskIndex < target.Tasks.Count; taskIndex++)
                    {
                        var task = target.Tasks[taskIndex];
                        if(tasksBaseAssignments[taskIndex].Count != 0)
                            allocationAssignments.Update(task, tasksBaseAssignments[taskIndex], taskAllocationAmountInfo[taskIndex]);
                        else
                            allocationAssignments.Remove(task);
                    }
                }

                if(updateMode != DerivativeUpdateMode.FirstPass)
                    allocationAssignments.EndUpdate();

                // After-groups items are the last writers to a task. When a task's pending count
                // reaches zero in that phase outside the first pass, its update is ended and its
                // waiters are woken. Before-groups items leave that to the group processor.
                for(int taskIndex = 0; taskIndex < target.Tasks.Count; taskIndex++)
                {
                    var task = target.Tasks[taskIndex];

                    if(--taskUpdateCount[target.Tasks.GetIndex(taskIndex)] == 0 &&
                        updatePosition == ResourceAllocationPosition.AfterGroups && updateMode != DerivativeUpdateMode.FirstPass)
                    {
                        owner.EndUpdateAssignments(task);
                    }
                }
            }

            /// <summary>
            /// A factor of 1 leaves the amounts unchanged, so it is skipped.
            /// </summary>
            private static void ApplyFactor(AmountBuffer[] taskAllocationAmountInfo, double factor)
            {
                if(factor == 1)
                    return;

                for(int i = 0; i < taskAllocationAmountInfo.Length; i++)
                    taskAllocationAmountInfo[i].ApplyFactor(factor);
            }

            /// <summary>
            /// A frame with no amount to allocate is removed from every buffer. Otherwise its
            /// factor, allocate / base, is recorded on the item and applied to that frame in every
            /// task's buffer.
            /// </summary>
            private static void ApplyFactor(ResourceAllocationItem item, AmountBuffer[] taskAllocationAmountInfo,
                TimeFrame period, double? allocateAmount, double baseAmount)
            {
                if(allocateAmount == null)
                {
                    Remove(taskAllocationAmountInfo, period);
                    return;
                }

                double factor = allocateAmount.Value / baseAmount;
                item.periodAllocationFactors.Add(period, factor);
                ApplyFactor(taskAllocationAmountInfo, period, factor);
            }

            private static void Remove(AmountBuffer[] taskAllocationAmountInfo, TimeFrame period)
            {
                for(int i = 0; i < taskAllocationAmountInfo.Length; i++)
                    taskAllocationAmountInfo[i].Remove(period);
            }

            private static void ApplyFactor(AmountBuffer[] taskAllocationAmountInfo, TimeFrame period, double factor)
            {
                if(factor == 1)
                    return;

                for(int i = 0; i < taskAllocationAmountInfo.Length; i++)
                    taskAllocationAmountInfo[i].ApplyFactor(period, factor);
            }

            /// <summary>
            /// Decides which existing assignments form an allocation's base. Group-generated
            /// assignments count only for after-groups allocations, which run after groups are
            /// updated. Assignments generated by another allocation count unless this allocation
            /// excludes allocations, and only when that allocation runs earlier, comparing position
            /// first and then index. The item's own allocation never counts, and assignments of any
            /// other source always count.
            /// </summary>
            private bool IsBaseAssignment(IResourceAssignment target, ResourceAllocationItem item)
            {
                var sourceInfo = target.Source;

                if(sourceInfo.Type == ResourceAssignmentSourceType.Group)
                    return updatePosition == ResourceAllocationPosition.AfterGroups;

                if(sourceInfo.Type == ResourceAssignmentSourceType.ResourceAllocation)
                {
                    if(item.Parent.DataBuffer.ExcludeAllocations)
                        return false;

                    var allocation = (ResourceAllocation) sourceInfo;
                    if(allocation == item.Parent)
                        return false;

                    // For example, an assignment from a before-groups allocation counts for an
                    // after-groups item whatever their indexes.
                    int result = ((int) allocation.DataBuffer.Position).CompareTo((int) updatePosition);
                    if(result == 0)
                        result = allocation.index.CompareTo(item.Parent.index);

                    return result < 0;
                }

                return true;
            }

            /// <summary>
            /// Levels at DirectCost and above price the assignment for the frame: non-negative
            /// levels read that burden element's cost, lower ones the direct cost. Levels below
            /// DirectCost use the spread value itself, converted into the cost currency in
            /// multi-currency proposals.
            /// </summary>
            private double GetBaseAmount(IResourceAssignment source, KeyValuePair<TimeFrame, double> period,
                int level, CapFactorExtractMethod cfeMethod)
            {
                if(level >= ResourceAllocationBaseLevel.DirectCost)
                {
                    var info = owner.costInfoManager.GetCost(source, period.Key, null, BurdenBaseInfo.None,
                        cfeMethod, EstimateType.MostLikely);

                    return level >= 0 ? info.BurdenCost(level) : info.DirectCost;
                }

                double result = period.Value;
                if(result != 0 && Proposal.DataBuffer.UseMultiCurrency)
                    result = Convert(result, source.Info.GetActualCurrency(), period.Key);

                return result;
            }

            /// <summary>
            /// Item total in the cost currency; a foreign currency is converted frame by frame at
            /// each frame's rate.
            /// </summary>
            private double GetAmount(ref ItemInfo target)
            {
                if(target.Currency == null || target.Currency == CostCurrency)
                    return target.Spread.GetBufferTotalAmount();

                double result = 0;
                foreach(var item in target.Spread.GetIterator())
                    result += item.Value * CostExchangeRate(target.Currency, item.Key);

                return result;
            }

            /// <summary>
            /// Per-frame amount in the cost currency; null when the spread has no value for the
            /// frame.
            /// </summary>
            private double? GetAmount(ref ItemInfo target, TimeFrame period)
            {
                double? result = target.Spread[period];
                if(result != null && result.Value != 0)
                    result = Convert(result.Value, target.Currency, period);

                return result;
            }

            /// <summary>
            /// A null currency or the cost currency leaves the value unchanged.
            /// </summary>
            private double Convert(double value, Currency currency, TimeFrame period)
            {
                if(currency != null && currency != CostCurrency)
                    value *= CostExchangeRate(currency, period);

                return value;
            }

            /// <summary>
            /// Rate from the item's currency into the proposal's cost currency for the frame.
            /// </summary>
            private double CostExchangeRate(Currency currency, TimeFrame period)
            {
                return owner.exchangeRateManager.GetRate(currency, CostCurrency, period);
            }
        }

        /// <summary>
        /// Value snapshot of the proposal settings that influence pricing.
        /// </summary>
        private struct ProposalInfo
        {
            public Proposal Proposal;

            public Currency Currency;
            public Currency LibraryCurrency;
            public ContractType ContractType;
            public ProfitType FeeBase;
            public double? Fee;
            public TimePeriod Period;
            public TimescaleInfo Timescale;
            public double? ScheduledRateDiscount;
            public byte? ScheduledRateDecimals;
            public int ResourceDecimals;
            public CapMethod CapMethod;
            public bool CapPerHead;

            /// <summary>
            /// Scheduled rate discount and decimals are kept only when a scheduled rate table
            /// exists, so adding or removing the table changes the snapshot. CapMethod is set to
            /// Depletion, and CapPerHead stays false unless burden caps are supported.
            /// </summary>
            public ProposalInfo(Proposal source)
            {
                Proposal = source;
                Currency = source.Currency;
                LibraryCurrency = source.Library.Currency;
                ContractType = source.ContractType;
                FeeBase = source.ProfitType;
                Fee = source.GlobalProfitFactor;
                Period = source.PeriodInternal;
                Timescale = source.TimescaleInfoInternal;

                if(source.ScheduledRateTable != null)
                {
                    ScheduledRateDiscount = source.ScheduledRateDiscount;
                    ScheduledRateDecimals = source.ScheduledRateDecimals;
                }
                else
                    ScheduledRateDiscount = ScheduledRateDecimals = null;

                ResourceDecimals = source.ResourceDecimals;
                CapMethod = CapMethod.Depletion;
                CapPerHead = DataModel.SupportsBurdenCap ? source.BurdenCapPerHead : false;
            }

            /// <summary>
            /// Compares a fresh snapshot with the stored one. If general info, resource decimals or
            /// the fee differ, the whole snapshot is replaced and the matching flags are returned.
            /// Settings not compared, such as the library currency, are refreshed only together
            /// with a compared change.
            /// </summary>
            internal CostChangeInfo Update()
            {
                var result = CostChangeInfo.None;

                var info = new ProposalInfo(Proposal);

                if(!GeneralInfoEquals(info))
                    result |= CostChangeInfo.ProposalGeneralInfo;

                if(ResourceDecimals != info.ResourceDecimals)
                    result |= CostChangeInfo.ResourceDecimals;

                if(Fee != info.Fee)
                    result |= CostChangeInfo.ProposalFee;

                if(result != CostChangeInfo.None)
                    this = info;

                return result;
            }

            /// <summary>
            /// General info covers currency, contract type, fee base, period, timescale unit and
            /// fiscal offsets, scheduled-rate settings and the per-head cap flag.
            /// </summary>
            private bool GeneralInfoEquals(ProposalInfo info)
            {
                return Currency == info.Currency && ContractType == info.ContractType && FeeBase == info.FeeBase &&
                    Period == info.Period && TimescaleInfoEquals(Timescale, info.Timescale) &&
                    Timescale.FiscalYear.Offset == info.Timescale.FiscalYear.Offset &&
                    ScheduledRateDiscount == info.ScheduledRateDiscount && ScheduledRateDecimals == info.ScheduledRateDecimals &&
                    CapPerHead == info.CapPerHead;
            }
        }

        /// <summary>
        /// Tracks which algorithm the proposal uses and its content version; Update reports a
        /// change when either differs.
        /// </summary>
        private sealed class AlgorithmManager
        {
            public CallaTiaManager PriceManager;
            public Algorithm Algorithm;
            public int Version;

            internal AlgorithmManager(CallaTiaManager parent)
            {
                PriceManager = parent;
                // Runs once at construction so the fields start filled; the change result is
                // ignored.
                Update();
            }

            public Proposal Proposal
            { get { return PriceManager.Proposal; } }

            internal bool Update()
            {
                var algorithm = Proposal.Algorithm;
                var version = algorithm != null ? algorithm.ContentVersion : 0;

                if(Algorithm == algorithm && Version == version)
                    return false;

                Algorithm = algorithm;
                Version = version;

                return true;
            }
        }

        private sealed partial class BurdenRateManager : BaseRateManager
        {
            /// <summary>
            /// The table the providers read and the state it was built from. HasCappedElements
            /// switches cost updates to the worker's two passes, and CapFiscalOffset shifts cap
            /// years.
            /// </summary>
            public BurdenRateTable Table;
            public Algorithm Algorithm;
            public int AlgorithmVersion;
            public int RateElementCount;
            public int ExchangeRateVersion;
            public Currency Currency;
            public bool CapPerHead;
            public bool HasCappedElements;
            public int CapFiscalOffset;

            /// <summary>
            /// One provider per burden pool, created on first request.
            /// </summary>
            private KeyedSetBuffer<BurdenPool, BurdenRateProvider> providers;
            /// <summary>
            /// Primary manager for a variant, or null for the primary itself.
            /// </summary>
            private BurdenRateManager prevManager;
            /// <summary>
            /// Manager whose providers this one reuses when it is set.
            /// </summary>
            private BurdenRateManager tableOwner;
            private int tableOwnerVersion;
            private Func<CallaTiaManager, BurdenRateTable> getTable;

            internal BurdenRateManager(CallaTiaManager parent, BurdenRateManager prevManager, Func<CallaTiaManager, BurdenRateTable> getTable) : base(parent)
            {
                this.prevManager = prevManager;
                this.getTable = getTable;
                Update();
            }

            private bool IsPrimary()
            {
                return prevManager == null;
            }

            /// <summary>
            /// Finds the earliest manager in the chain whose selector returns this table, or null
            /// if none does.
            /// </summary>
            private BurdenRateManager GetManagerFor(BurdenRateTable table)
            {
                var result = prevManager != null ? prevManager.GetManagerFor(table) : null;
                if(result == null)
                {
                    if(getTable(PriceManager) != table)
                        return null;

                    result = this;
                }

                return result;
            }

            /// <summary>
            /// Returns null for no pool or a pool absent from the table. The primary creates
            /// providers that read burden rates through the proposal; variants create providers
            /// that read the table element directly.
            /// </summary>
            public BurdenRateProvider GetProvider(BurdenPool item)
            {
                if(item == null)
                    return null;

                if(tableOwner != null)
                    return tableOwner.GetProvider(item);

                BurdenRateProvider provider;
                if(!providers.TryGetItem(item, out provider))
                {
                    var element = Table.Elements.Find(item);
                    if(element == null)
                        return null;

                    providers.Add(provider = IsPrimary() ?
                        (BurdenRateProvider) new MainBurdenRateProvider(this, element) : new TPEBurdenRateProvider(this, element));
                }

                return provider;
            }

            /// <summary>
            /// Flat store of cached rate rows, each as long as the caller's array; providers keep
            /// slot numbers into it.
            /// </summary>
            private double[] rateBuffer;
            private int rateCount;

            /// <summary>
            /// Row slot s starts at s × length; for example, with rows of 4 values, slot 3 copies
            /// entries 12 to 15.
            /// </summary>
            internal void GetRates(int slot, double[]  buffer)
            {
                var index = slot * buffer.Length;
                Array.Copy(rateBuffer, index, buffer, 0, buffer.Length);
            }

            /// <summary>
            /// Appends a row and returns its slot. The store grows to 256 rows first, then by half
            /// the current row count.
            /// </summary>
            internal int AddRates(double[] buffer)
            {
                var result = rateCount;
                var index = result * buffer.Length;

                if(index == rateBuffer.Length)
                    Array.Resize(ref rateBuffer, (rateCount == 0 ? 256 : rateCount + rateCount / 2) * buffer.Length);

                Array.Copy(buffer, 0, rateBuffer, index, buffer.Length);
                rateCount++;

                return result;
            }

            private KeyValuePair<int, double>[] capBuffer;
            private int capCount;
            /// <summary>
            /// Appends cap pairs of element position and amount, and returns the start slot with
            /// the number added, which is 0 for an empty sequence.
            /// </summary>
            internal (int, int) AddCaps(IEnumerable<KeyValuePair<int, double>> caps)
            {
                var result = capCount;
                foreach(var item in caps)
                {
                    if(capBuffer == null)
                        capBuffer = new KeyValuePair<int, double>[256];
                    else if(capCount == capBuffer.Length)
                        Array.Resize(ref capBuffer, capCount == 0 ? 256 : capCount + capCount / 2);

                    capBuffer[capCount++] = item;
                }

                return (result, capCount - result);
            }

            internal KeyValuePair<int, double>[] CapBuffer
            {
                get { return capBuffer; }
            }
        }

        /// <summary>
        /// Per-pool burden rate source. Its frame cache stores slots into the manager's row store,
        /// and a second cache holds cap slices per cap year.
        /// </summary>
        private abstract class BurdenRateProvider : IKeyProvider<BurdenPool>, IBurdenRateProvider
        {
            private MapBuffer<TimeFrame, int> cache;
            private MapBuffer<int, (int, int, TimePeriod)> capCache;

            public readonly BurdenRateManager Parent;
            public readonly BurdenPool BurdenPool;
            public readonly BurdenRateTableElement Source;

            protected abstract void GetRatesCore(TimeFrame period, double[] buffer);

            BurdenPool IKeyProvider<BurdenPool>.Key
            { get { return BurdenPool; } }

            internal BurdenRateProvider(BurdenRateManager parent, BurdenRateTableElement source)
            {
                Parent = parent;
                BurdenPool = source.BurdenPool;
                Source = source;
                cache = new MapBuffer<TimeFrame, int>();
                capCache = new MapBuffer<int, (int, int, TimePeriod)>();
            }

            /// <summary>
            /// Maps the frame to its rate period, and an undefined period yields zeros. A cached
            /// row is copied from the manager; otherwise the rates are computed, appended, and
            /// their slot cached.
            /// </summary>
            public void GetRates(TimeFrame period, double[] buffer)
            {
                var ratePeriod = Parent.GetRatePeriod(period);
                if(!ratePeriod.IsDefined)
                {
                    ArrayHelper.Clear(buffer);
                    return;
                }

                int slot;
                if(cache.TryGetValue(ratePeriod.Period, out slot))
                {
                    Parent.GetRates(slot, buffer);
                    return;
                }

                // ratePeriod is a SummaryPeriod, so this calls the averaging overload below rather
                // than the abstract per-frame one.
                GetRatesCore(ratePeriod, buffer);
                cache.Add(ratePeriod.Period, Parent.AddRates(buffer));
            }

            /// <summary>
            /// Averages the rates of the detail frames, weighted by each frame's weight; a single
            /// frame is used as it is, and none yields zeros. For example, 0.10 with weight 2 and
            /// 0.16 with weight 1 give (0.20 + 0.16) / 3 = 0.12.
            /// </summary>
            private void GetRatesCore(SummaryPeriod period, double[] buffer)
            {
                using(var enumerator = period.DetailPeriods.GetEnumerator())
                {
                    if(!enumerator.MoveNext())
                    {
                        ArrayHelper.Clear(buffer);
                        return;
                    }

                    var item = enumerator.Current;
                    GetRatesCore(item.Key, buffer);
                    if(!enumerator.MoveNext())
                        return;

                    int totalWeight = item.Value;
                    if(totalWeight > 1)
                    {
                        for(int i = 0; i < buffer.Length; i++)
                            buffer[i] *= totalWeight;
                    }

                    var itemRates = new double[buffer.Length];
                    do
                    {
                        item = enumerator.Current;
                        GetRatesCore(item.Key, itemRates);
                        for(int i = 0; i < buffer.Length; i++)
                            buffer[i] += itemRates[i] * item.Value;

                        totalWeight += item.Value;
                    }
                    while(enumerator.MoveNext());

                    for(int i = 0; i < buffer.Length; i++)
                        buffer[i] /= totalWeight;
                }
            }

            /// <summary>
            /// Returns the cap slice for a cap year as (start slot, count, calendar window). It
            /// returns (-1, 0, Undefined) without a table element, without a window inside the
            /// proposal, or with a zero exchange rate. Caps are converted from the library currency
            /// at the rate of the window's year and prorated by the window's months over 12, so 9
            /// months scale caps by 0.75. Computed slices are cached per year.
            /// </summary>
            public (int, int, TimePeriod) GetCaps(int capYear)
            {
                if(Source == null)
                    return (-1, 0, TimePeriod.Undefined);

                (int, int, TimePeriod) result;
                if(!capCache.TryGetValue(capYear, out result))
                {
                    var caps = Source.GetCaps(TimeFrame.FromYear(capYear));
                    var priceManager = Parent.PriceManager;
                    var calendarPeriod = priceManager.capFactorManager.GetCalendarPeriod(capYear);
                    if(!calendarPeriod.IsDefined)
                        return (-1, 0, TimePeriod.Undefined);

                    var monthPeriod = calendarPeriod.ConvertTo(TimeUnit.Month);
                    if(priceManager.Info.Currency != priceManager.Info.LibraryCurrency)
                    {
                        var yearPeriod = monthPeriod.Start.Value.Shift(priceManager.Info.Timescale.FiscalOffset).ConvertTo(TimeUnit.Year);
                        double exchangeRate = priceManager.exchangeRateManager.GetRate(priceManager.Info.LibraryCurrency, priceManager.Info.Currency, yearPeriod);
                        if(exchangeRate == 0)
                            return (-1, 0, TimePeriod.Undefined);

                        caps = Convert(caps, exchangeRate);
                    }

                    double months = 0;
                    foreach(var item in calendarPeriod.GetMonthPeriodInfo())
                        months += item.Item2;

                    if(months != 12)
                        caps = Convert(caps, months / 12);

                    var slots = Parent.AddCaps(caps);
                    result = (slots.Item1, slots.Item2, calendarPeriod);
                    capCache.Add(capYear, result);
                }

                return result;
            }

            /// <summary>
            /// Scales each cap amount lazily, keeping its element position.
            /// </summary>
            private IEnumerable<KeyValuePair<int, double>> Convert(IEnumerable<KeyValuePair<int, double>> source, double rate)
            {
                foreach(var item in source)
                    yield return KeyValuePair.Create(item.Key, item.Value * rate);
            }

            /// <summary>
            /// Caps of all pools share the manager's buffer, so slot numbers from GetCaps index
            /// into it.
            /// </summary>
            internal KeyValuePair<int, double>[] CapBuffer
            {
                get { return Parent.CapBuffer; }
            }
        }

        /// <summary>
        /// Primary provider; reads burden rates through the proposal.
        /// </summary>
        private sealed class MainBurdenRateProvider : BurdenRateProvider
        {
            internal MainBurdenRateProvider(BurdenRateManager parent, BurdenRateTableElement source) : base(parent, source)
            { }

            protected override void GetRatesCore(TimeFrame period, double[] buffer)
            {
                Parent.Proposal.GetBurdenRates(BurdenPool, buffer, period);
            }
        }

        /// <summary>
        /// Variant provider; reads rates from its table element directly.
        /// </summary>
        private sealed class TPEBurdenRateProvider : BurdenRateProvider
        {
            internal TPEBurdenRateProvider(BurdenRateManager parent, BurdenRateTableElement source) : base(parent, source)
            { }

            protected override void GetRatesCore(TimeFrame period, double[] buffer)
            {
                Source.GetRates(period, buffer);
            }
        }

        /// <summary>
        /// Common state of rate managers: source and override versions, the timescale and proposal
        /// period they were built for, and a Version that is bumped on rebuilds.
        /// </summary>
        private abstract class BaseRateManager
        {
            public readonly CallaTiaManager PriceManager;
            public TimeUnit Timescale;
            public int SourceVersion;
            public int OverrideVersion;
            public TimescaleInfo ProposalTimescale;
            public TimePeriod ProposalPeriod;
            public TimeFrame? CostBaseDate;
            public int FiscalOffset;
            public int Version;

            internal BaseRateManager(CallaTiaManager parent)
            {
                PriceManager = parent;
            }

            /// <summary>
            /// By-reference access, so every manager sees the current snapshot after Info.Update
            /// replaces it.
            /// </summary>
            public ref ProposalInfo ProposalInfo
            {
                get { return ref PriceManager.Info; }
            }

            public Proposal Proposal
            { get { return ProposalInfo.Proposal; } }

            internal abstract bool Update();

            /// <summary>
            /// Describes how a frame maps onto rate periods given the proposal timescale, proposal
            /// period, rate timescale, cost base date and fiscal offset.
            /// </summary>
            internal SummaryPeriod GetRatePeriod(TimeFrame period)
            {
                return new SummaryPeriod(period, ProposalTimescale.FiscalOffset, ProposalPeriod, Timescale, CostBaseDate, FiscalOffset);
            }
        }

        /// <summary>
        /// Caches one rate per rate period, so frames that map to the same period are computed
        /// once.
        /// </summary>
        private abstract class BaseRateProvider<TManager> where TManager : BaseRateManager
        {
            protected MapBuffer<TimeFrame, double> cache;
            public readonly TManager Parent;

            protected BaseRateProvider(TManager parent)
            {
                Parent = parent;
                cache = new MapBuffer<TimeFrame, double>();
            }

            public CallaTiaManager PriceManager
            { get { return Parent.PriceManager; } }

            public ref ProposalInfo ProposalInfo
            {
                get { return ref PriceManager.Info; }
            }

            public Proposal Proposal
            { get { return ProposalInfo.Proposal; } }

            /// <summary>
            /// An undefined rate period gives 0; otherwise the averaged rate is computed once per
            /// rate period and then reused.
            /// </summary>
            public double GetRate(TimeFrame period)
            {
                var ratePeriod = Parent.GetRatePeriod(period);
                if(!ratePeriod.IsDefined)
                    return 0;

                double result;
                if(!cache.TryGetValue(ratePeriod.Period, out result))
                    cache.Add(ratePeriod.Period, result = GetRateCore(ratePeriod));

                return result;
            }

            protected abstract double GetRateCore(TimeFrame period);

            /// <summary>
            /// Weighted average of the detail frames' rates; for example, 50 with weight 3 and 60
            /// with weight 1 give 210 / 4 = 52.5. No frames give 0.
            /// </summary>
            private double GetRateCore(SummaryPeriod period)
            {
                using(var enumerator = period.DetailPeriods.GetEnumerator())
                {
                    if(!enumerator.MoveNext())
                        return 0;

                    var item = enumerator.Current;
                    double result = GetRateCore(item.Key);
                    if(!enumerator.MoveNext())
                        return result;

                    int totalWeight = item.Value;
                    result = result * totalWeight;

                    do
                    {
                        item = enumerator.Current;
                        result += GetRateCore(item.Key) * item.Value;
                        totalWeight += item.Value;
                    }
                    while(enumerator.MoveNext());

                    result /= totalWeight;
                    return result;
                }
            }
        }

        private sealed partial class ResourceRateManager : BaseRateManager
        {
            /// <summary>
            /// Direct rate table plus the band manager used for band-rated resources.
            /// </summary>
            public IResourceRateTable Table;
            public BandRateManager BandRateManager;
            /// <summary>
            /// Set by the constructor rather than inferred from prevManager.
            /// </summary>
            private bool isPrimary;

            private KeyedSetBuffer<Resource, ResourceRateProvider> providers;
            private ResourceRateManager prevManager;
            /// <summary>
            /// Manager this one delegates to when it reads the same tables.
            /// </summary>
            private ResourceRateManager equivalentManager;
            private int equivalentManagerVersion;
            private Func<CallaTiaManager, IResourceRateTable> getTable;
            private int bandRateManagerVersion;

            internal ResourceRateManager(CallaTiaManager parent, bool isPrimary, ResourceRateManager prevManager, BandRateManager bandRateManager, Func<CallaTiaManager, IResourceRateTable> getTable) : base(parent)
            {
                this.prevManager = prevManager;
                this.BandRateManager = bandRateManager;
                this.getTable = getTable;
                this.isPrimary = isPrimary;
                Update();
            }

            private bool IsPrimary()
            {
                return isPrimary;
            }

            /// <summary>
            /// A variant is equivalent to its predecessor only when both select the same direct
            /// rate table, and its band manager is equivalent to the predecessor's band manager or
            /// to that manager's own equivalent. The chain is followed so the result is the
            /// earliest equivalent manager.
            /// </summary>
            private ResourceRateManager GetEquivalentManager()
            {
                if(IsPrimary() || prevManager == null)
                    return null;

                if(prevManager.getTable.Invoke(PriceManager) != getTable.Invoke(PriceManager))
                    return null;

                var manager = BandRateManager.GetEquivalentManager();
                if(manager == null)
                    return null;

                if(manager != prevManager.BandRateManager && manager != prevManager.BandRateManager.GetEquivalentManager())
                    return null;

                return prevManager.GetEquivalentManager() ?? prevManager;
            }

            /// <summary>
            /// Delegates to the equivalent manager when there is one; otherwise creates and caches
            /// a provider, and returns null for resources absent from the table.
            /// </summary>
            public ResourceRateProvider GetProvider(Resource item)
            {
                if(equivalentManager != null)
                    return equivalentManager.GetProvider(item);

                ResourceRateProvider provider;
                if(!providers.TryGetItem(item, out provider))
                {
                    if((provider = ResourceRateProvider.Create(this, item)) != null)
                        providers.Add(provider);
                }

                return provider;
            }

            /// <summary>
            /// The primary manager returns the provider it is given. Variants look up the same
            /// resource and reject it when its cost or non-cost kind differs from rateType, so a
            /// variant never mixes rate kinds.
            /// </summary>
            public ResourceRateProvider GetProvider(ResourceRateProvider primary, RateType rateType)
            {
                if(IsPrimary())
                    return primary;

                if(equivalentManager != null)
                    return equivalentManager.GetProvider(primary, rateType);

                var provider = GetProvider(primary.Resource);
                if(provider == null || provider.RateType.IsCostRate() != rateType.IsCostRate())
                    return null;

                return provider;
            }
        }

        /// <summary>
        /// Direct rate for one resource. When the resource's table references a band table, the
        /// band provider supplies the rate type, currency and rates.
        /// </summary>
        private abstract class ResourceRateProvider : BaseRateProvider<ResourceRateManager>, IDirectRateProvider, IKeyProvider<Resource>
        {
            public Resource Resource { get; private set; }
            public BurdenPool BurdenPool { get; private set; }
            public ResourceClass ResourceClass { get; private set; }
            public short BTLPosition { get; private set; }
            public RateType RateType { get; private set; }
            public Currency Currency { get; private set; }
            public ICoreResourceRateTableElement Source;

            private BandRateProvider bandRateProvider;

            Resource IKeyProvider<Resource>.Key
            { get { return Resource; } }

            /// <summary>
            /// Returns null for resources absent from the table. Elements of the proposal's direct
            /// rate table get a Primary provider, which honors overrides; other tables get TPE
            /// providers.
            /// </summary>
            internal static ResourceRateProvider Create(ResourceRateManager parent, Resource item)
            {
                var source = (ICoreResourceRateTableElement) parent.Table.Elements.Find(item);
                if(source == null)
                    return null;

                return source.Parent == parent.Proposal.DirectRateTable ?
                    (ResourceRateProvider) new Primary(parent, source) : new TPE(parent, source);
            }

            protected ResourceRateProvider(ResourceRateManager parent, ICoreResourceRateTableElement source) : base(parent)
            {
                Resource = source.Resource;
                Source = source;

                if(source.Parent.GetBandRateTable() != null)
                    bandRateProvider = parent.BandRateManager.GetProvider(source.GetRateBand());

                RateType = bandRateProvider?.RateType ?? source.RateType;
                // The currency is set only for cost rates and stays null otherwise.
                if(RateType.IsCostRate())
                    Currency = bandRateProvider?.Currency ?? source.RateCurrency;

                BurdenPool = source.BurdenPool;
                ResourceClass = source.ResourceClass;
                BTLPosition = source.BTLPosition;
                cache = new MapBuffer<TimeFrame, double>();
            }

            private sealed class Primary : ResourceRateProvider
            {
                private DirectRateOverride overrideElement;

                internal Primary(ResourceRateManager parent, ICoreResourceRateTableElement source) : base(parent, source)
                {
                    overrideElement = Proposal.DirectRateOverrides.FindInternal(source.Resource);
                }

                /// <summary>
                /// A defined override for the frame wins; otherwise the band rate is used, else the
                /// table rate.
                /// </summary>
                protected override double GetRateCore(TimeFrame period)
                {
                    if(overrideElement != null)
                    {
                        var rate = overrideElement.GetRate(period);
                        if(rate.IsDefined)
                            return rate.Value;
                    }

                    return bandRateProvider?.GetPeriodRate(period) ?? Source.GetRate(period).Value;
                }
            }

            private sealed class TPE : ResourceRateProvider
            {
                internal TPE(ResourceRateManager parent, ICoreResourceRateTableElement source) : base(parent, source)
                { }

                /// <summary>
                /// Same lookup without overrides.
                /// </summary>
                protected override double GetRateCore(TimeFrame period)
                {
                    return bandRateProvider?.GetPeriodRate(period) ?? Source.GetRate(period).Value;
                }
            }
        }

        private sealed partial class BandRateManager : BaseRateManager
        {
            /// <summary>
            /// A table plus a fallback consulted for bands the table lacks; the primary manager
            /// uses the default band table as its fallback.
            /// </summary>
            public BandRateTable Table, FallbackTable;
            public int FallbackVersion;

            private KeyedSetBuffer<RateBand, BandRateProvider> providers;
            private bool isPrimary;
            private BandRateManager prevManager;
            private BandRateManager equivalentManager;
            private int equivalentManagerVersion;
            private Func<CallaTiaManager, BandRateTable> getTable;
            private Func<CallaTiaManager, BandRateTable> getFallbackTable;

            internal BandRateManager(CallaTiaManager parent, bool isPrimary, BandRateManager prevManager, Func<CallaTiaManager, BandRateTable> getTable, Func<CallaTiaManager, BandRateTable> getFallbackTable) : base(parent)
            {
                this.prevManager = prevManager;
                this.getTable = getTable;
                this.getFallbackTable = getFallbackTable;
                this.isPrimary = isPrimary;
                Update();
            }

            private bool IsPrimary()
            {
                return isPrimary;
            }

            /// <summary>
            /// Equivalent when both the table selector and the fallback selector match the
            /// predecessor's; follows the chain to the earliest match.
            /// </summary>
            public BandRateManager GetEquivalentManager()
            {
                if(IsPrimary() || prevManager == null)
                    return null;

                if(prevManager.getTable.Invoke(PriceManager) != getTable.Invoke(PriceManager) ||
                   prevManager.getFallbackTable.Invoke(PriceManager) != getFallbackTable.Invoke(PriceManager))
                {
                    return null;
                }

                return prevManager.GetEquivalentManager() ?? prevManager;
            }

            /// <summary>
            /// Delegates to the equivalent manager when there is one; otherwise creates and caches
            /// a provider per band.
            /// </summary>
            public BandRateProvider GetProvider(RateBand item)
            {
                if(item == null)
                    return null;

                if(equivalentManager != null)
                    return equivalentManager.GetProvider(item);

                BandRateProvider provider;
                if(!providers.TryGetItem(item, out provider))
                {
                    if((provider = BandRateProvider.Create(this, item)) != null)
                        providers.Add(provider);
                }

                return provider;
            }

            /// <summary>
            /// Variant provider for the primary's band, or null when there are no tables, no
            /// element, or a different cost or non-cost kind.
            /// </summary>
            public BandRateProvider GetProvider(BandRateProvider primary)
            {
                if(IsPrimary())
                    return primary;

                if(equivalentManager != null)
                    return equivalentManager.GetProvider(primary);

                if(Table == null && FallbackTable == null)
                    return null;

                var item = primary.RateBand;
                BandRateProvider provider;
                if(!providers.TryGetItem(item, out provider))
                {
                    if((provider = BandRateProvider.Create(this, item)) != null)
                        providers.Add(provider);
                }

                if(provider == null || provider.RateType.IsCostRate() != primary.RateType.IsCostRate())
                    return null;

                return provider;
            }

            /// <summary>
            /// Resolves a composite band's base band in this manager and, if it is missing or
            /// incompatible there, in the managers before it.
            /// </summary>
            public BandRateProvider GetBaseProvider(BandRateProvider primary, RateBand baseBand)
            {
                var result = CheckBaseElement(primary, GetProvider(baseBand));
                if(result == null)
                {
                    var prev = this.prevManager;
                    if(prev == null)
                        return null;

                    result = prev.GetBaseProvider(primary, baseBand);
                }

                return result;
            }

            /// <summary>
            /// A base from the same table is always accepted. A cost-rate base involving a
            /// multi-currency table must match currency. A cost-rate primary compares its own
            /// currency; otherwise the first cost-rate base element of the primary other than this
            /// base decides. Anything else is accepted.
            /// </summary>
            private static BandRateProvider CheckBaseElement(BandRateProvider primary, BandRateProvider baseProvider)
            {
                if(baseProvider == null)
                    return null;

                if(baseProvider.Source.Parent == primary.Source.Parent)
                    return baseProvider;

                if(baseProvider.RateType.IsCostRate() &&
                    (baseProvider.Source.Parent.MultiCurrency || primary.Source.Parent.MultiCurrency))
                {
                    if(primary.Source.RateType.IsCostRate())
                    {
                        if(baseProvider.Source.RateCurrency != primary.Source.RateCurrency)
                            return null;
                    }
                    else
                    {
                        foreach(var item in primary.Source.compositeRates.baseElements.items)
                        {
                            if(item.RateBand != baseProvider.RateBand)
                            {
                                var element = item.Element;
                                if(element != null && element.RateType.IsCostRate())
                                {
                                    if(baseProvider.Source.RateCurrency != element.RateCurrency)
                                        return null;
                                    else
                                        break;
                                }
                            }
                        }
                    }
                }

                return baseProvider;
            }
        }

        /// <summary>
        /// Rate source for one band, taken from the table element it was created for.
        /// </summary>
        private abstract class BandRateProvider : BaseRateProvider<BandRateManager>, IDirectRateProvider, IKeyProvider<RateBand>
        {
            public readonly RateBand RateBand;
            public RateType RateType { get; private set; }
            public Currency Currency { get; private set; }
            public readonly BandRateTableElement Source;

            RateBand IKeyProvider<RateBand>.Key
            { get { return RateBand; } }

            protected BandRateProvider(BandRateManager parent, RateBand item, BandRateTableElement source) : base(parent)
            {
                RateBand = item;
                Source = source;
                RateType = source.RateType;
                if(RateType.IsCostRate())
                    Currency = source.RateCurrency;
            }

            /// <summary>
            /// Looks in the table, then in the fallback when it is a different table. Elements of
            /// the proposal's actual band table are rated through the proposal; others are rated
            /// through the element itself, with composite elements combining their base bands.
            /// </summary>
            internal static BandRateProvider Create(BandRateManager parent, RateBand item)
            {
                if(parent.Table == null && parent.FallbackTable == null)
                    return null;

                var element = parent.Table?.Elements.Find(item);
                if(element == null && parent.FallbackTable != null && parent.Table != parent.FallbackTable)
                    element = parent.FallbackTable.Elements.Find(item);

                if(element == null)
                    return null;

                return element.Parent != parent.Proposal.DataBuffer.ActualBandRateTable ?
                    OtherTableProvider.Create(parent, item, element) :
                    (BandRateProvider) new ActualTableProvider(parent, item, element);
            }

            private sealed class ActualTableProvider : BandRateProvider
            {
                internal ActualTableProvider(BandRateManager parent, RateBand item, BandRateTableElement source) : base(parent, item, source)
                { }

                protected override double GetRateCore(TimeFrame period)
                {
                    return Proposal.GetRateBandRateCore(Source.RateBand, period, GetRateBandBaseRateCore).Value;
                }
            }

            private abstract class OtherTableProvider : BandRateProvider
            {
                internal static OtherTableProvider Create(BandRateManager parent, RateBand item, BandRateTableElement source)
                {
                    return source.Type != BandRateTableElementType.Direct ?
                        (OtherTableProvider) new Composite(parent, item, source) :
                        (OtherTableProvider) new Direct(parent, item, source);
                }

                internal OtherTableProvider(BandRateManager parent, RateBand item, BandRateTableElement source) : base(parent, item, source)
                { }

                private sealed class Direct : OtherTableProvider
                {
                    internal Direct(BandRateManager parent, RateBand item, BandRateTableElement source) : base(parent, item, source)
                    { }

                    protected override double GetRateCore(TimeFrame period)
                    {
                        return Source.GetRate(period).Value;
                    }
                }

                private sealed class Composite : OtherTableProvider
                {
                    internal Composite(BandRateManager parent, RateBand item, BandRateTableElement source) : base(parent, item, source)
                    { }

                    protected override double GetRateCore(TimeFrame period)
                    {
                        return Source.CompositeRates.GetRate(period, GetRateBandBaseRateCore).Value;
                    }
                }
            }

            /// <summary>
            /// Rate of a composite's base band times its factor; for example, base 50 and factor
            /// 1.2 give 60. It is computed fresh for the frame, bypassing the rate cache.
            /// </summary>
            internal double GetRateBandBaseRateCore(BandRateTableElement.CompositeRateDefinition.BaseElement element, TimeFrame period)
            {
                var rate = Parent.GetBaseProvider(this, element.RateBand).GetRateCore(period);
                return rate * element.Factor;
            }

            /// <summary>
            /// Raw per-frame rate without rate-period mapping or caching, used by resource
            /// providers that cache on their own.
            /// </summary>
            internal double GetPeriodRate(TimeFrame period)
            {
                return GetRateCore(period);
            }
        }

        /// <summary>
        /// Caches rate modifier providers per work schedule. The cache is rebuilt when the work
        /// schedule table, its algorithm, or either one's content version changes.
        /// </summary>
        private sealed class RateModifierManager
        {
            public readonly CallaTiaManager PriceManager;
            public WorkScheduleTable Source;
            public int SourceVersion;
            public Algorithm Algorithm;
            public int AlgorithmVersion;
            public int Version;

            private KeyedSetBuffer<WorkSchedule, RateModifierProvider> providers;

            internal RateModifierManager(CallaTiaManager parent)
            {
                PriceManager = parent;
                Update();
            }

            public Proposal Proposal
            { get { return PriceManager.Proposal; } }

            internal bool Update()
            {
                var source = Proposal.WorkScheduleTable;
                var sourceVersion = source?.ContentVersion ?? 0;

                var algorithm = source?.Algorithm;
                var algorithmVersion = algorithm?.ContentVersion ?? 0;

                if(Source == source && SourceVersion == sourceVersion && Algorithm == algorithm && AlgorithmVersion == algorithmVersion)
                    return false;

                Source = source;
                SourceVersion = sourceVersion;
                Algorithm = algorithm;
                AlgorithmVersion = algorithmVersion;
                providers = KeyProvider.CreateKeyedSetBuffer<WorkSchedule, RateModifierProvider>();

                Version++;

                return true;
            }

            public RateModifierProvider GetProvider(WorkSchedule item)
            {
                if(item == null)
                    return null;

                RateModifierProvider provider;
                if(!providers.TryGetItem(item, out provider))
                    providers.Add(provider = new RateModifierProvider(this, item));

                return provider;
            }
        }

        /// <summary>
        /// Immutable copy of one modifier: an action, a value, and the currency of an additive
        /// value.
        /// </summary>
        private struct RateModifierInfo
        {
            public readonly RateModifierAction Action;
            public readonly double Value;
            public readonly Currency Currency;

            internal RateModifierInfo(WorkScheduleRateModifier source)
            {
                Action = source.Action;
                Value = source.Value;
                Currency = source.Currency;
            }
        }

        /// <summary>
        /// Reads one work schedule's modifiers and caches them per burden element position.
        /// </summary>
        private sealed class RateModifierProvider : IKeyProvider<WorkSchedule>
        {
            private WorkScheduleTableElement source;
            private MapBuffer<short, RateModifierInfo> cache;

            public readonly RateModifierManager Parent;
            public readonly WorkSchedule WorkSchedule;

            WorkSchedule IKeyProvider<WorkSchedule>.Key
            {
                get { return WorkSchedule; }
            }

            internal RateModifierProvider(RateModifierManager parent, WorkSchedule item)
            {
                Parent = parent;
                WorkSchedule = item;
                source = Parent.Source.Elements.Find(item).Value();
                cache = new MapBuffer<short, RateModifierInfo>();
            }

            public RateModifierInfo GetInfo(short element)
            {
                RateModifierInfo result;
                if(!cache.TryGetValue(element, out result))
                    cache.Add(element, result = new RateModifierInfo(source.RateModifiers.FindCore(element, null).Value()));

                return result;
            }
        }

        /// <summary>
        /// Caches card rate providers and a flat store of rate rows, each row holding the direct
        /// rate followed by one rate per burden element.
        /// </summary>
        private sealed class CardRateManager
        {
            public readonly CallaTiaManager PriceManager;
            public TimeUnit Timescale;
            public int RateElementCount;
            public int SourceVersion;
            public int DirectRateVersion;
            public int BurdenRateVersion;
            public int ExchangeRateVersion;
            public Currency Currency;
            public ContractType ContractType;
            public ProfitType FeeBase;
            public double? Fee;
            public int Version;

            private KeyedSetBuffer<IBaseResource, CardRateProvider> providers;

            internal CardRateManager(CallaTiaManager parent)
            {
                PriceManager = parent;
                Update();
            }

            public Proposal Proposal
            { get { return PriceManager.Proposal; } }

            /// <summary>
            /// Version 0 forces the first call to rebuild. A change in timescale, card rates,
            /// direct, burden or exchange rates, currency, contract type, fee base or fee discards
            /// every provider and cached row.
            /// </summary>
            internal bool Update()
            {
                var timescale = Proposal.RateCardTimescale;
                var sourceVersion = PriceManager.cardRateVersion;
                var directRateVersion = PriceManager.resourceRateManager.Version;
                var burdenRateVersion = PriceManager.burdenRateManager.Version;
                var exchangeRateVersion = PriceManager.exchangeRateManager.Version;
                var currency = PriceManager.Info.Currency;
                var contractType = PriceManager.Info.ContractType;
                var feeBase = PriceManager.Info.FeeBase;
                var fee = PriceManager.Info.Fee;

                if(Version != 0 && Timescale == timescale && SourceVersion == sourceVersion && DirectRateVersion == directRateVersion &&
                    BurdenRateVersion == burdenRateVersion && ExchangeRateVersion == exchangeRateVersion && Currency == currency &&
                    ContractType == contractType && FeeBase == feeBase && Fee == fee)
                {
                    return false;
                }

                Timescale = timescale;
                SourceVersion = sourceVersion;
                DirectRateVersion = directRateVersion;
                BurdenRateVersion = burdenRateVersion;
                ExchangeRateVersion = exchangeRateVersion;
                Currency = currency;
                ContractType = contractType;
                FeeBase = feeBase;
                Fee = fee;

                // Row length is one direct rate plus the burden rate elements.
                RateElementCount = 1 + PriceManager.burdenRateManager.RateElementCount;
                providers = KeyProvider.CreateKeyedSetBuffer<IBaseResource, CardRateProvider>();
                rateBuffer = Array<double>.Empty;
                rateCount = 0;

                Version++;

                return true;
            }

            public CardRateProvider GetProvider(IBaseResource item)
            {
                if(item == null)
                    return null;

                CardRateProvider provider;
                if(!providers.TryGetItem(item, out provider))
                {
                    if((provider = CardRateProvider.CreateProvider(this, item)) != null)
                        providers.Add(provider);
                }

                return provider;
            }

            private double[] rateBuffer;
            private int rateCount;

            /// <summary>
            /// Slot -1 means no rate and returns 0.
            /// </summary>
            internal double GetDirectRate(int slot)
            {
                if(slot < 0)
                    return 0;

                var index = slot * RateElementCount;
                return rateBuffer[index];
            }

            /// <summary>
            /// Burden rates start one past the row's direct rate; slot -1 clears the buffer.
            /// </summary>
            internal void GetBurdenRates(int slot, double[] buffer)
            {
                if(slot < 0)
                {
                    ArrayHelper.Clear(buffer);
                    return;
                }

                var index = slot * RateElementCount;
                Array.Copy(rateBuffer, 1 + index, buffer, 0, buffer.Length);
            }

            /// <summary>
            /// Appends one row and returns its slot, growing like the burden rate store but in
            /// units of RateElementCount.
            /// </summary>
            internal int AddRates(double[] buffer)
            {
                var result = rateCount;
                var index = result * RateElementCount;

                if(index == rateBuffer.Length)
                    Array.Resize(ref rateBuffer, (rateCount == 0 ? 256 : rateCount + rateCount / 2) * RateElementCount);

                Array.Copy(buffer, 0, rateBuffer, index, RateElementCount);
                rateCount++;

                return result;
            }
        }

        private sealed partial class CardRateProvider : IKeyProvider<IBaseResource>
        {
            /// <summary>
            /// Frame to row slot.
            /// </summary>
            private MapBuffer<TimeFrame, int> cache;

            public RateType RateType;
            public BurdenPool BurdenPool;
            public ResourceClass ResourceClass;
            public short BTLPosition;

            IBaseResource IKeyProvider<IBaseResource>.Key
            { get { return Resource; } }

            private CardRateProvider(CardRateManager parent, IBaseResource item)
            {
                Parent = parent;
                Resource = item;
                cache = new MapBuffer<TimeFrame, int>();
            }

            /// <summary>
            /// Category providers take rate type, class and position from the category, and the
            /// burden pool only from its card element.
            /// </summary>
            private CardRateProvider(CardRateManager parent, LaborCategory category, RateCardElement element) : this(parent, category)
            {
                RateType = category.RateType;
                BurdenPool = element?.BurdenPool;
                ResourceClass = category.ResourceClass;
                BTLPosition = category.BTLPosition;
            }

            /// <summary>
            /// Resource providers take these from the direct rate provider, with the card element's
            /// pool taking precedence.
            /// </summary>
            private CardRateProvider(CardRateManager parent, Resource resource, RateCardElement element, ResourceRateProvider resourceRateProvider) : this(parent, resource)
            {
                RateType = resourceRateProvider.RateType;
                BurdenPool = element?.BurdenPool ?? resourceRateProvider.BurdenPool;
                ResourceClass = resourceRateProvider.ResourceClass;
                BTLPosition = resourceRateProvider.BTLPosition;
            }

            /// <summary>
            /// Categories always get a provider; resources get one only when they have a direct
            /// rate provider.
            /// </summary>
            internal static CardRateProvider CreateProvider(CardRateManager parent, IBaseResource item)
            {
                var element = parent.Proposal.RateCardElements.Find(item);

                var category = item as LaborCategory;
                if(category != null)
                    return new CardRateProvider(parent, category, element);

                var resource = item as Resource;
                var resourceRateProvider = parent.PriceManager.resourceRateManager.GetProvider(resource);
                if(resourceRateProvider == null)
                    return null;

                return new CardRateProvider(parent, resource, element, resourceRateProvider);
            }

            public CardRateManager Parent { get; private set; }

            public IBaseResource Resource { get; private set; }

            /// <summary>
            /// Both rate accessors read the row at the frame's slot.
            /// </summary>
            public double GetDirectRate(TimeFrame period)
            {
                return Parent.GetDirectRate(GetSlot(period));
            }

            public void GetBurdenRates(TimeFrame period, double[] buffer)
            {
                Parent.GetBurdenRates(GetSlot(period), buffer);
            }
        }

        private sealed partial class ScheduledRateManager : BaseRateManager
        {
            /// <summary>
            /// Scheduled rate table the providers read; null disables scheduled rates in pricing.
            /// </summary>
            public ScheduledRateTable Table;

            private KeyedSetBuffer<ScheduledRateTableElement, ScheduledRateProvider> providers;

            internal ScheduledRateManager(CallaTiaManager parent) : base(parent)
            {
                Update();
            }

            /// <summary>
            /// Null without an element or without a table; otherwise one cached provider per
            /// element.
            /// </summary>
            public ScheduledRateProvider GetProvider(ScheduledRateTableElement item)
            {
                if(item == null || Table == null)
                    return null;

                ScheduledRateProvider provider;
                if(!providers.TryGetItem(item, out provider))
                    providers.Add(provider = new ScheduledRateProvider(this, item));

                return provider;
            }
        }

        private sealed class ScheduledRateProvider : BaseRateProvider<ScheduledRateManager>, IKeyProvider<ScheduledRateTableElement>
        {
            private ScheduledRateTableElement source;

            ScheduledRateTableElement IKeyProvider<ScheduledRateTableElement>.Key
            { get { return source; } }

            internal ScheduledRateProvider(ScheduledRateManager parent, ScheduledRateTableElement item) : base(parent)
            {
                source = item;
            }

            /// <summary>
            /// Scheduled rate for the frame, taken through the proposal.
            /// </summary>
            protected override double GetRateCore(TimeFrame period)
            {
                return Proposal.GetScheduledRate(source, period).Value;
            }
        }

        /// <summary>
        /// Mutable struct held in a field; Update must be invoked on that field, not on a copy, for
        /// its changes to stick.
        /// </summary>
        private struct FactorRateManager
        {
            public CallaTiaManager PriceManager;
            public FactorRateTable Table;
            public int Version;
            public int OverrideVersion;

            /// <summary>
            /// The call to this() zero-initializes every field before Update reads them, as a
            /// struct constructor requires.
            /// </summary>
            internal FactorRateManager(CallaTiaManager parent) : this()
            {
                PriceManager = parent;
                Update();
            }

            public Proposal Proposal
            { get { return PriceManager.Proposal; } }

            internal bool Update()
            {
                var source = Proposal.FactorRateTable;
                var version = source != null ? source.ContentVersion : 0;
                var overrideVersion = PriceManager.factorRateOverrideVersion;

                if(Table == source && Version == version && OverrideVersion == overrideVersion)
                    return false;

                Table = source;
                Version = version;
                OverrideVersion = overrideVersion;

                return true;
            }
        }

        /// <summary>
        /// Detects changes of the calendar, its content version, and the accounting hours per
        /// month.
        /// </summary>
        private sealed class CalendarManager
        {
            public CallaTiaManager PriceManager;
            public AccountingCalendar Calendar;
            public int Version;
            public double? HoursPerMonth;

            internal CalendarManager(CallaTiaManager parent)
            {
                PriceManager = parent;
                Update();
            }

            public Proposal Proposal
            { get { return PriceManager.Proposal; } }

            internal bool Update()
            {
                var calendar = Proposal.Calendar;
                var version = calendar != null ? calendar.ContentVersion : 0;
                var hoursPerMonth = Proposal.AccountingHoursPerMonth;

                if(Calendar == calendar && Version == version && HoursPerMonth == hoursPerMonth)
                    return false;

                Calendar = calendar;
                Version = version;
                HoursPerMonth = hoursPerMonth;

                return true;
            }
        }

        private sealed partial class ExchangeRateManager : BaseRateManager
        {
            /// <summary>
            /// The proposal's exchange rate table; null makes every cross-currency rate 0.
            /// </summary>
            public ExchangeRateTable Table;
            /// <summary>
            /// Keyed by (from, to, normalized rate period).
            /// </summary>
            private MapBuffer<ValueTuple<Currency, Currency, TimeFrame>, double> cache;

            internal ExchangeRateManager(CallaTiaManager parent) : base(parent)
            {
                cache = new MapBuffer<ValueTuple<Currency, Currency, TimeFrame>, double>();
                Update();
            }

            /// <summary>
            /// The same currency gives 1, and no table gives 0. When the table has a timescale,
            /// frames are normalized to rate periods so all frames of one period share a cache
            /// entry. A cached reverse pair is inverted, so 0.8 one way gives 1.25 the other and 0
            /// stays 0; inverted results are not stored.
            /// </summary>
            public double GetRate(Currency from, Currency to, TimeFrame period)
            {
                if(from == to)
                    return 1;

                if(Table == null)
                    return 0;

                var resultPeriod = TimeFrame.Undefined;
                if(Timescale != TimeUnit.Undefined)
                {
                    var ratePeriod = GetRatePeriod(period);
                    if(!ratePeriod.IsDefined)
                        return 0;

                    resultPeriod = ratePeriod.Period;
                }

                double result;
                if(!cache.TryGetValue((from, to, resultPeriod), out result))
                {
                    if(cache.TryGetValue((to, from, resultPeriod), out result))
                    {
                        if(result != 0)
                            result = 1 / result;
                    }
                    else
                    {
                        // Fetched with the original frame but cached under the normalized period.
                        result = Proposal.GetExchangeRate(from, to, period);
                        cache.Add((from, to, resultPeriod), result);
                    }
                }

                return result;
            }

            /// <summary>
            /// A zero value or the same currency is returned unchanged without a rate lookup.
            /// </summary>
            public double Convert(double value, Currency from, Currency to, TimeFrame period)
            {
                if(value == 0 || from == to)
                    return value;

                return value * GetRate(from, to, period);
            }
        }

        /// <summary>
        /// Detects travel rate changes and clears its per-travel rate cache when they occur.
        /// </summary>
        private sealed class TravelRateManager : BaseRateManager
        {
            public TravelRateTable Table;
            private MapBuffer<ValueTuple<Travel, TravelExpenseDefinition, TimeFrame>, double> cache;

            internal TravelRateManager(CallaTiaManager parent) : base(parent)
            {
                cache = new MapBuffer<ValueTuple<Travel, TravelExpenseDefinition, TimeFrame>, double>();
            }

            /// <summary>
            /// Rebuilds when the travel table, its content version, the travel override version,
            /// the proposal timescale or the proposal period changes; the cache is cleared and
            /// Version bumped.
            /// </summary>
            internal override bool Update()
            {
                var table = Proposal.TravelRateTable;
                var version = table != null ? table.ContentVersion : 0;
                var overrideVersion = PriceManager.travelRateOverrideVersion;
                var proposalTimescale = ProposalInfo.Timescale;
                var proposalPeriod = ProposalInfo.Period;

                if(Table == table && SourceVersion == version && OverrideVersion == overrideVersion && TimescaleInfoEquals(ProposalTimescale, proposalTimescale) && ProposalPeriod == proposalPeriod)
                    return false;

                Table = table;
                SourceVersion = version;
                OverrideVersion = overrideVersion;
                Timescale = table != null ? table.Timescale : TimeUnit.Undefined;
                ProposalTimescale = proposalTimescale;
                ProposalPeriod = proposalPeriod;

                cache.Clear();

                Version++;

                return true;
            }
        }

        /// <summary>
        /// Factor scales a year's over-cap cost by one ratio; Depletion uses up the cap frame by
        /// frame.
        /// </summary>
        public enum CapMethod
        {
            Factor,
            Depletion
        }

        /// <summary>
        /// Scope of collections to mark stale: none, every task, or summary tasks only.
        /// </summary>
        private enum InvalidateTaskType
        {
            None,
            All,
            Summary
        }

        /// <summary>
        /// EnsureValid waits for and completes the cap factors, Ignore uses neutral factors, and
        /// AsIs reads whatever factors exist.
        /// </summary>
        internal enum CapFactorExtractMethod
        {
            EnsureValid,
            Ignore,
            AsIs
        }

        private sealed partial class CostInfoManager
        {
            /// <summary>
            /// Owner whose managers and snapshot drive all pricing.
            /// </summary>
            public CallaTiaManager PriceManager;

            /// <summary>
            /// Pricing inputs per assignment, filled lazily by GetPriceInfo and removed by
            /// Invalidate.
            /// </summary>
            private MapBuffer<IResourceAssignment, PricingInfo> infoCache;

            /// <summary>
            /// True when the direct rate table is fully burdened; the burden pool, fee and
            /// scheduled-rate lookups are then skipped, and the pricing buffer is told.
            /// </summary>
            private bool directCostIsTotalPrice;

            private ref ProposalInfo Info
            { get { return ref PriceManager.Info; } }

            private Proposal Proposal
            { get { return Info.Proposal; } }

            private Currency Currency
            { get { return Info.Currency; } }

            private ExchangeRateManager ExchangeRateProvider
            { get { return PriceManager.exchangeRateManager; } }

            internal CostInfoManager(CallaTiaManager parent)
            {
                PriceManager = parent;
                Invalidate();
            }

            /// <summary>
            /// Drops every cached pricing entry and re-reads whether the direct rate table is fully
            /// burdened.
            /// </summary>
            public void Invalidate()
            {
                infoCache = new MapBuffer<IResourceAssignment, PricingInfo>();
                directCostIsTotalPrice = PriceManager.resourceRateManager.Table != null && PriceManager.resourceRateManager.Table.Type.IsFullyBurdened();
            }

            /// <summary>
            /// Removes one assignment's cached inputs; absent entries are ignored by the map.
            /// </summary>
            public void Invalidate(IResourceAssignment source)
            {
                infoCache.Remove(source);
            }

            public void Invalidate(Task source)
            {
                foreach(var item in source.resourceAssignments.items)
                    Invalidate(item);
            }

            /// <summary>
            /// Walks the most likely distribution of the assignment's spread and prices each frame
            /// accepted by the filter; the estimate type enters through the factor and the
            /// providers. Returns null when the assignment cannot be priced, and also when no frame
            /// was processed, since the result is created lazily.
            /// </summary>
            public VALNOTEC.ProPricer.Model.General.CostInfo GetCost(IResourceAssignment source, Func<TimeFrame, bool> periodFilter = null,
                Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
                CapFactorExtractMethod cfeMethod = CapFactorExtractMethod.EnsureValid, EstimateType type = EstimateType.MostLikely)
            {
                var calculator = default(CostInfoCalculator);
                if(!calculator.Prepare(this, source, type, currency, burdenBaseInfo, cfeMethod))
                    return null;

                foreach(var item in calculator.Spread.GetDistributionInternal(EstimateType.MostLikely, true))
                {
                    if(periodFilter == null || periodFilter(item.Key))
                        calculator.Process(item.Key, item.Value);
                }

                return calculator.result;
            }

            /// <summary>
            /// The unit must be Month through Year, and an empty period returns null.
            /// </summary>
            public VALNOTEC.ProPricer.Model.General.CostInfo GetCost(IResourceAssignment source, SparseTimePeriod period,
                Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
                CapFactorExtractMethod cfeMethod = CapFactorExtractMethod.EnsureValid, EstimateType type = EstimateType.MostLikely)
            {
                if(period.Unit < TimeUnit.Month || period.Unit > TimeUnit.Year)
                    throw new ArgumentException();

                if(period.IsEmpty)
                    return null;

                var calculator = default(CostInfoCalculator);
                if(!calculator.Prepare(this, source, type, currency, burdenBaseInfo, cfeMethod))
                    return null;

                foreach(var item in period)
                    calculator.Process(item);

                return calculator.result;
            }

            /// <summary>
            /// The unit must be Month through Year; a single frame is processed.
            /// </summary>
            public VALNOTEC.ProPricer.Model.General.CostInfo GetCost(IResourceAssignment source, TimeFrame period,
                Currency currency = null, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None,
                CapFactorExtractMethod cfeMethod = CapFactorExtractMethod.EnsureValid, EstimateType type = EstimateType.MostLikely)
            {
                if(period.Unit < TimeUnit.Month || period.Unit > TimeUnit.Year)
                    throw new ArgumentException();

                var calculator = default(CostInfoCalculator);
                if(!calculator.Prepare(this, source, type, currency, burdenBaseInfo, cfeMethod))
                    return null;

                calculator.Process(period);
                return calculator.result;
            }

            /// <summary>
            /// Audits one frame in the proposal timescale with a fresh calculator and records which
            /// burden rates were used. Returns null when the assignment cannot be priced or the
            /// frame has no amount.
            /// </summary>
            public VALNOTEC.ProPricer.Model.General.CostAuditInfo GetCostAuditInfo(IResourceAssignment source, TimeFrame period)
            {
                if(period.Unit != Proposal.Timescale)
                    throw new ArgumentException();

                var calculator = default(CostCalculator);
                if(!calculator.PreparePriceInfo(this, source))
                    return null;

                var amount = calculator.GetAmount(period);
                if(amount == null)
                    return null;

                calculator.PrepareProviderInfo(CapFactorExtractMethod.EnsureValid, EstimateType.MostLikely);
                calculator.PrepareBuffer();
                calculator.buffer.BurdenRateUsed = new bool[calculator.buffer.Algorithm.BurdenCostElements.Regular.Count];
                calculator.Calculate(period, amount.Value, 1);

                return new VALNOTEC.ProPricer.Model.General.CostAuditInfo(calculator.buffer);
            }

            /// <summary>
            /// Resolves and caches an assignment's pricing inputs. Failures, such as no resource or
            /// no rate provider, return false and are not cached, so the next call tries again.
            /// With card rates the card provider supplies the rates. Otherwise direct, band and
            /// burden providers are looked up; the burden pool falls back from assignment to
            /// resource to task, and the fee from assignment to task to proposal.
            /// </summary>
            private bool GetPriceInfo(IResourceAssignment source, out PricingInfo info)
            {
                if(!infoCache.TryGetValue(source, out info))
                {
                    info = new PricingInfo { Task = source.Task };

                    var assignmentInfo = source.Info;
                    var resource = assignmentInfo.GetResource();
                    if(resource == null)
                        return false;

                    if(PriceManager.cardRateManager != null)
                    {
                        info.CardRateProvider = PriceManager.cardRateManager.GetProvider(resource);
                        if(info.CardRateProvider == null)
                            return false;

                        info.WorkScheduleInfoProvider = assignmentInfo.GetWorkScheduleTableElement();
                    }
                    else
                    {
                        info.ResourceRateProvider = PriceManager.resourceRateManager.GetProvider((Resource) resource);
                        if(info.ResourceRateProvider == null)
                            return false;

                        info.BandRateProvider = PriceManager.bandRateManager.Table != null ?
                            PriceManager.bandRateManager.GetProvider(assignmentInfo.GetRateBand()) : null;

                        if(!directCostIsTotalPrice)
                        {
                            BurdenPool burdenPool = (assignmentInfo.GetBurdenPool() ?? info.ResourceRateProvider.BurdenPool) ?? info.Task.DataBuffer.BurdenPool;
                            info.BurdenRateProvider = PriceManager.burdenRateManager.GetProvider(burdenPool);
                            info.FeeOverride = assignmentInfo.GetFee() ?? info.Task.DataBuffer.Fee ?? PriceManager.Info.Fee;
                        }
                    }

                    // Scheduled rates apply only when direct cost is not total price, a table
                    // exists, and the assignment names a scheduled rate.
                    if(!directCostIsTotalPrice && PriceManager.scheduledRateManager.Table != null)
                    {
                        var targetWithScheduledRate = source as ICoreScheduledRateTarget;
                        if(targetWithScheduledRate != null)
                        {
                            var item = targetWithScheduledRate.ScheduledRate;
                            if(item != null)
                            {
                                info.ScheduledRateProvider = PriceManager.scheduledRateManager.GetProvider(item);
                                info.ScheduledRateDiscount = targetWithScheduledRate.ActualDiscount;
                                info.ScheduledRateDecimals = PriceManager.Info.ScheduledRateDecimals;
                            }
                        }
                    }

                    // A modifier provider exists only for assignments that have a rate modifier.
                    info.RateModifier = assignmentInfo.GetRateModifier();
                    info.RateModifierProvider = info.RateModifier != null ?
                        PriceManager.rateModifierManager.GetProvider(assignmentInfo.GetWorkSchedule()) : null;

                    info.Spread = source.Spread;
                    info.Currency = assignmentInfo.GetActualCurrency();

                    infoCache.Add(source, info);
                }

                return true;
            }

            /// <summary>
            /// Cached pricing inputs for one assignment.
            /// </summary>
            private struct PricingInfo
            {
                public Task Task;
                public CardRateProvider CardRateProvider;
                public ResourceRateProvider ResourceRateProvider;
                public BandRateProvider BandRateProvider;
                public BurdenRateProvider BurdenRateProvider;
                public ScheduledRateProvider ScheduledRateProvider;
                public WorkScheduleTableElement WorkScheduleInfoProvider;
                public RateModifierProvider RateModifierProvider;
                public short? RateModifier;
                public ResourceSpreadInfo Spread;
                public Currency Currency;
                public double ScheduledRateDiscount;
                public byte? ScheduledRateDecimals;
                public double? FeeOverride;
            }

            private partial struct CostInfoCalculator
            {
                /// <summary>
                /// Estimate factor, target and cost currencies, proposal timescale, and burden base
                /// option for one pricing run.
                /// </summary>
                private CostCalculator costCalculator;
                private double factor;
                private Currency currency;
                private Currency costCurrency;
                private TimeUnit unit;
                private BurdenBaseInfo burdenBaseInfo;

                public VALNOTEC.ProPricer.Model.General.CostInfo result;

                public ResourceSpreadInfo Spread
                { get { return costCalculator.info.Spread; } }

                private PricingBuffer buffer
                { get { return costCalculator.buffer; } }

                /// <summary>
                /// Loads the pricing info, the estimate factor, the target and cost currencies and
                /// the timescale, then picks providers for the estimate type and cap method.
                /// Returns false when the assignment cannot be priced.
                /// </summary>
                public bool Prepare(CostInfoManager target, IResourceAssignment source,
                    EstimateType type, Currency currency, BurdenBaseInfo burdenBaseInfo, CapFactorExtractMethod cfeMethod)
                {
                    if(!costCalculator.PreparePriceInfo(target, source))
                        return false;

                    factor = target.Proposal.GetFactor(source, type);
                    costCurrency = target.Currency;
                    this.currency = currency ?? costCurrency;

                    unit = target.Proposal.Timescale;
                    this.burdenBaseInfo = burdenBaseInfo;

                    costCalculator.PrepareProviderInfo(cfeMethod, type);

                    return true;
                }

                /// <summary>
                /// Prices one frame and adds it into the result in the requested currency,
                /// converting from the cost currency at that frame's rate. Result layout: slot 0
                /// holds direct cost, slot 1 direct cost of assignments with a negative
                /// BTLPosition, slot 2 + i burden cost i, followed by burden bases by type set
                /// index when requested.
                /// </summary>
                public void Process(TimeFrame period, double amount)
                {
                    costCalculator.Calculate(period, amount, factor);

                    double? exchangeRate;
                    if(currency != costCurrency)
                        exchangeRate = costCalculator.ExchangeRateProvider.GetRate(costCurrency, currency, period);
                    else
                        exchangeRate = null;

                    if(result == null)
                        result = new VALNOTEC.ProPricer.Model.General.CostInfo(buffer.Algorithm.BurdenCostElements, burdenBaseInfo != BurdenBaseInfo.None);

                    double cost = ConvertCost(buffer.DirectCost, exchangeRate);

                    result.buffer[0] += cost;
                    if(buffer.BTLPosition < 0)
                        result.buffer[1] += cost;

                    int burdenBaseOffset = 2 + buffer.BurdenCost.Length;
                    for(int i = 0; i < buffer.BurdenCost.Length; i++)
                    {
                        cost = ConvertCost(buffer.BurdenCost[i], exchangeRate);

                        double resultCost = result.buffer[2 + i] += cost;
                        // Bases are accumulated only when requested. SuppressZeroCost skips
                        // zero-cost frames and keeps the base at 0 while the element's accumulated
                        // cost is 0.
                        if(burdenBaseInfo != BurdenBaseInfo.None && (burdenBaseInfo != BurdenBaseInfo.SuppressZeroCost || cost != 0))
                        {
                            var costElement = result.burdenElements[i];
                            if(costElement.Type.SupportsBase())
                            {
                                int setIndex = costElement.TypeSetIndex;
                                if(burdenBaseInfo == BurdenBaseInfo.SuppressZeroCost && resultCost == 0)
                                    result.buffer[burdenBaseOffset + setIndex] = 0;
                                else
                                    result.buffer[burdenBaseOffset + setIndex] += ConvertCost(buffer.BurdenBase[setIndex], exchangeRate);
                            }
                        }
                    }
                }

                /// <summary>
                /// A missing rate or a rate of 1 leaves the value unchanged.
                /// </summary>
                private static double ConvertCost(double value, double? exchangeRate)
                {
                    if(exchangeRate == null || exchangeRate.Value == 1)
                        return value;

                    return value * exchangeRate.Value;
                }

                public double? GetAmount(TimeFrame period)
                {
                    return costCalculator.GetAmount(period);
                }
            }

            /// <summary>
            /// Pricing state for one assignment: inputs, providers, and a calculation buffer reused
            /// across frames.
            /// </summary>
            private struct CostCalculator
            {
                public CostInfoManager target;
                public IResourceAssignment source;
                public PricingInfo info;
                public PricingBuffer buffer;

                public CapFactorManager.FactorProvider CapFactorProvider;
                public IDirectRateProvider DirectRateProvider;
                public IBurdenRateProvider BurdenRateProvider;
                private Func<TimeFrame, TimePeriod> periodConverter;

                public CallaTiaManager PriceManager
                { get { return target.PriceManager; } }

                public Proposal Proposal
                { get { return PriceManager.Proposal; } }

                public ref ProposalInfo ProposalInfo
                { get { return ref PriceManager.Info; } }

                public ExchangeRateManager ExchangeRateProvider
                { get { return PriceManager.exchangeRateManager; } }

                /// <summary>
                /// Fills the pricing inputs and binds the manager and assignment; returns false
                /// when they cannot be resolved.
                /// </summary>
                public bool PreparePriceInfo(CostInfoManager target, IResourceAssignment source)
                {
                    if(!target.GetPriceInfo(source, out info))
                        return false;

                    this.target = target;
                    this.source = source;

                    return true;
                }

                /// <summary>
                /// The cap factor provider is chosen first, since EnsureValid may wait for the
                /// worker; direct and burden providers for the estimate type follow.
                /// </summary>
                public void PrepareProviderInfo(CapFactorExtractMethod cfeMethod = CapFactorExtractMethod.EnsureValid, EstimateType type = EstimateType.MostLikely)
                {
                    CapFactorProvider = PriceManager.capFactorManager.GetProvider(source, cfeMethod);
                    DirectRateProvider = PriceManager.GetDirectRateProvider(info.ResourceRateProvider, info.BandRateProvider, type);
                    BurdenRateProvider = PriceManager.GetBurdenRateProvider(info.BurdenRateProvider, type);
                }

                /// <summary>
                /// Creates the algorithm's calculation buffer; descriptive and fee fields are set
                /// only when direct cost is not the total price.
                /// </summary>
                public void PrepareBuffer()
                {
                    buffer = PriceManager.algorithmManager.Algorithm.GetCalculator().CreateBuffer();
                    buffer.DirectCostIsTotalPrice = target.directCostIsTotalPrice;

                    if(!buffer.DirectCostIsTotalPrice)
                    {
                        buffer.ContractType = ProposalInfo.ContractType;
                        buffer.FeeBase = ProposalInfo.FeeBase;
                        buffer.Quantity = info.Task.DataBuffer.Quantity;
                        buffer.FeeOverride = info.FeeOverride;

                        if(info.CardRateProvider != null)
                        {
                            buffer.ResourceType = info.CardRateProvider.Resource.Type;
                            buffer.ResourceName = info.CardRateProvider.Resource.Name;
                            buffer.BurdenPoolName = info.CardRateProvider.BurdenPool?.DataBuffer.Name;
                            buffer.ResourceClassName = info.CardRateProvider.ResourceClass?.DataBuffer.Name;
                        }
                        else
                        {
                            buffer.ResourceType = info.ResourceRateProvider.Resource.DataBuffer.Type;
                            buffer.ResourceName = info.ResourceRateProvider.Resource.DataBuffer.Name;
                            buffer.BurdenPoolName = info.BurdenRateProvider?.BurdenPool.DataBuffer.Name;
                            buffer.ResourceClassName = info.ResourceRateProvider.ResourceClass?.DataBuffer.Name;
                        }

                        buffer.ResourceFields.SetFrom(source.Info);
                        buffer.UseScheduledRates = PriceManager.scheduledRateManager.Table != null;
                        buffer.ScheduledRate = null;
                    }

                    buffer.AmountLevel = info.Spread.AmountLevel;
                    buffer.BTLPosition = info.CardRateProvider != null ? info.CardRateProvider.BTLPosition : info.ResourceRateProvider.BTLPosition;
                }

                /// <summary>
                /// Fills the buffer for one frame and runs the algorithm. Amounts at or below
                /// HoursUnitsCost are hours, and higher levels are cost at that level. Actuals are
                /// taken as they are, while estimates are scaled by factor.
                /// </summary>
                public void Calculate(TimeFrame period, double amount, double factor = 1)
                {
                    if(buffer == null)
                        PrepareBuffer();

                    var costCurrency = ProposalInfo.Currency;
                    var rateType = info.CardRateProvider != null ? info.CardRateProvider.RateType : DirectRateProvider.RateType;

                    int amountLevel = buffer.AmountLevel;
                    // Non-actual hours are scaled. For cost-type rates the amount is money and is
                    // converted from the assignment currency into the cost currency.
                    if(amountLevel <= ResourceAllocationBaseLevel.HoursUnitsCost)
                    {
                        buffer.Hours = amount;
                        buffer.HoursIsActual = info.Spread.IsActualInternal(period);
                        if(buffer.Hours != 0)
                        {
                            if(!buffer.HoursIsActual)
                                buffer.Hours *= factor;

                            if(rateType == RateType.Cost)
                                buffer.Hours = ExchangeRateProvider.Convert(buffer.Hours, info.Currency, costCurrency, period);
                        }

                        // Holiday, PTO and other hours per head are scaled by the frame's
                        // equivalent heads, rounded to the resource decimals, then multiplied by
                        // factor.
                        if(buffer.Calculator.UsesWorkScheduleRelatedParameters && info.WorkScheduleInfoProvider != null)
                        {
                            var holidayPTOInfo = info.WorkScheduleInfoProvider.GetHoursInfo(Proposal, GetPeriod(period));
                            buffer.HolidayHours = holidayPTOInfo.Item1;
                            buffer.PTOHours = holidayPTOInfo.Item2;
                            buffer.OtherHours = holidayPTOInfo.Item3;
                            if(buffer.HolidayHours != 0 || buffer.PTOHours != 0 || buffer.OtherHours != 0)
                            {
                                var equivalentHeads = GetEquivalentHeads(period).GetValueOrDefault();
                                int resourceDecimals = ProposalInfo.ResourceDecimals;

                                buffer.HolidayHours = PPMath.Round(buffer.HolidayHours * equivalentHeads, resourceDecimals) * factor;
                                buffer.PTOHours = PPMath.Round(buffer.PTOHours * equivalentHeads, resourceDecimals) * factor;
                                buffer.OtherHours = PPMath.Round(buffer.OtherHours * equivalentHeads, resourceDecimals) * factor;
                            }
                        }
                    }
                    else
                    {
                        buffer.Hours = 0;
                        buffer.HoursIsActual = true;
                    }

                    if(amountLevel > ResourceAllocationBaseLevel.HoursUnitsCost)
                    {
                        buffer.DirectCostIsActual = true;

                        // At the DirectCost level the amount is the direct cost. At burden levels,
                        // lower elements that support actuals are zeroed as actual and the amount
                        // becomes that element's actual cost.
                        if(amountLevel == ResourceAllocationBaseLevel.DirectCost)
                            buffer.DirectCost = amount * factor;
                        else
                        {
                            buffer.DirectCost = 0;

                            var mainCostElements = buffer.Algorithm.BurdenCostElements;
                            for(int i = 0; i < amountLevel; i++)
                            {
                                if(mainCostElements[i].Type.SupportsActual())
                                {
                                    buffer.BurdenCostIsActual[i] = true;
                                    buffer.BurdenCost[i] = 0;
                                }
                            }

                            buffer.BurdenCostIsActual[amountLevel] = true;
                            buffer.BurdenCost[amountLevel] = amount * factor;
                        }
                    }
                    else
                    {
                        // Hour-level assignments with recorded cost actuals override the direct or
                        // burden costs for the frame. The flags are cleared first, so actuals from
                        // a previous frame on the reused buffer do not carry over.
                        var container = source as ICostActualsContainer;
                        if(container != null)
                        {
                            buffer.DirectCostIsActual = false;
                            Array.Clear(buffer.BurdenCostIsActual, 0, buffer.BurdenCostIsActual.Length);

                            foreach(var item in container.CostActuals.Find(period))
                            {
                                if(item.Key.IsDirect)
                                {
                                    buffer.DirectCost = item.Value;
                                    buffer.DirectCostIsActual = true;
                                }
                                else
                                {
                                    buffer.BurdenCost[item.Key.Position] = item.Value;
                                    buffer.BurdenCostIsActual[item.Key.Position] = true;
                                }
                            }
                        }
                    }

                    // Card rates are already in the cost currency; other direct rates of a
                    // non-cost type are converted from their provider's currency.
                    buffer.DirectRate = info.CardRateProvider != null ? info.CardRateProvider.GetDirectRate(period) : DirectRateProvider.GetRate(period);
                    if(rateType != RateType.Cost && info.CardRateProvider == null)
                        buffer.DirectRate = ExchangeRateProvider.Convert(buffer.DirectRate, DirectRateProvider.Currency, costCurrency, period);

                    // A modifier applies only to an element past both the amount level and
                    // BTLPosition that is not fixed as actual. Multiply scales the base, so 2000 ×
                    // 0.1 = 200. Otherwise hours times the modifier value, converted from its
                    // currency or the library currency, is added, so 2000 + 10 × 3 = 2030.
                    if(info.RateModifier != null && info.RateModifier.Value > Math.Max(amountLevel, buffer.BTLPosition) && !buffer.BurdenCostIsActual[info.RateModifier.Value])
                    {
                        var modifier = info.RateModifierProvider.GetInfo((short) info.RateModifier);
                        double baseValue = buffer.DirectCostIsActual ? buffer.DirectCost : buffer.Hours * buffer.DirectRate;
                        double result;

                        if(modifier.Action == RateModifierAction.Multiply)
                            result = baseValue * modifier.Value;
                        else
                            result = baseValue + buffer.Hours * ExchangeRateProvider.Convert(modifier.Value, modifier.Currency ?? ProposalInfo.LibraryCurrency, costCurrency, period);

                        buffer.BurdenCost[info.RateModifier.Value] = result;
                    }

                    if(info.CardRateProvider != null)
                        info.CardRateProvider.GetBurdenRates(period, buffer.BurdenRate);
                    else
                        BurdenRateProvider?.GetRates(period, buffer.BurdenRate);

                    // Cap factors for the frame; a neutral provider leaves costs uncapped.
                    CapFactorProvider.GetFactors(period, buffer.BurdenCapFactor);

                    // Non-cost rates are converted from the library currency, then discounted and
                    // optionally rounded; for example, 100 with a discount of 0.05 gives 95.
                    if(buffer.UseScheduledRates && info.ScheduledRateProvider != null)
                    {
                        double scheduledRate = info.ScheduledRateProvider.GetRate(period);
                        if(rateType != RateType.Cost)
                            scheduledRate = ExchangeRateProvider.Convert(scheduledRate, ProposalInfo.LibraryCurrency, costCurrency, period);

                        scheduledRate *= (1 - info.ScheduledRateDiscount);
                        if(info.ScheduledRateDecimals != null)
                            scheduledRate = PPMath.Round(scheduledRate, info.ScheduledRateDecimals.Value);

                        buffer.ScheduledRate = scheduledRate;
                    }

                    buffer.Calculate();
                }

                /// <summary>
                /// The period converter is fetched from the spread on first use and kept for later
                /// frames.
                /// </summary>
                public TimePeriod GetPeriod(TimeFrame period)
                {
                    if(periodConverter == null)
                        periodConverter = info.Spread.GetPeriodConverter();

                    return periodConverter(period);
                }

                /// <summary>
                /// Most likely amount of the frame, or null when the spread has none.
                /// </summary>
                public double? GetAmount(TimeFrame period)
                {
                    return info.Spread.GetAmountInternal(period, EstimateType.MostLikely, true);
                }

                private ResourceSpreadInfo equivalentHeadsSpread;

                /// <summary>
                /// The equivalent-heads spread is fetched on first use and kept.
                /// </summary>
                private double? GetEquivalentHeads(TimeFrame period)
                {
                    if(equivalentHeadsSpread == null)
                        equivalentHeadsSpread = source.EquivalentHeadsSpread;

                    return equivalentHeadsSpread.GetAmountInternal(period, EstimateType.MostLikely, true);
                }
            }
        }

        private partial class CapFactorManager
        {
            /// <summary>
            /// Owner whose worker drives initialization and processing.
            /// </summary>
            private CallaTiaManager owner;

            /// <summary>
            /// Groups assignments that share the resource, the actual burden pool, and every
            /// resource and Prp resource field value; all members of a group share one set of caps.
            /// </summary>
            internal class ResourceAssignmentComparer : IEqualityComparer<IResourceAssignment>
            {
                public static readonly ResourceAssignmentComparer Instance = new ResourceAssignmentComparer();

                private ResourceAssignmentComparer()
                { }

                bool IEqualityComparer<IResourceAssignment>.Equals(IResourceAssignment x, IResourceAssignment y)
                {
                    var xInfo = x.Info;
                    var yInfo = y.Info;

                    if(xInfo.Resource != yInfo.Resource || xInfo.ActualBurdenPool != yInfo.ActualBurdenPool)
                        return false;

                    var yResourceFields = yInfo.ResourceFields;
                    foreach(var item in xInfo.ResourceFields)
                        if(item.Value != yResourceFields[item.Key])
                            return false;

                    var yPrpResourceFields = yInfo.PrpResourceFields;
                    foreach(var item in xInfo.PrpResourceFields)
                        if(item.Value != yPrpResourceFields[item.Key])
                            return false;

                    return true;
                }

                /// <summary>
                /// Null field values are left out of the hash; assignments that are equal share the
                /// resource, pool and fields, so they hash alike.
                /// </summary>
                int IEqualityComparer<IResourceAssignment>.GetHashCode(IResourceAssignment obj)
                {
                    var info = obj.Info;
                    int hashCode = HashHelper.Combine(HashHelper.GetHashCode(info.Resource),
                        HashHelper.GetHashCode(info.ActualBurdenPool));

                    foreach(var item in info.ResourceFields)
                    {
                        if(item.Value != null)
                            hashCode = HashHelper.Combine(hashCode, item.Value.GetHashCode());
                    }

                    foreach(var item in info.PrpResourceFields)
                    {
                        if(item.Value != null)
                            hashCode = HashHelper.Combine(hashCode, item.Value.GetHashCode());
                    }

                    return hashCode;
                }
            }

            public CapFactorManager(CallaTiaManager owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Drops the calculator and every computed cap structure, and marks the data
            /// uninitialized so EnsureValid requests wait for the next initialization.
            /// </summary>
            internal void Reset()
            {
                calculator = null;
                calculatorInitialized = false;
                periodIndexes = null;
                periods = null;
                capElements = null;
                neutralCapFactors = null;
            }

            /// <summary>
            /// Fiscal offset of cap years, copied from the burden rate manager at initialization.
            /// </summary>
            private int fiscalOffset;
            private Calculator calculator;
            private bool calculatorInitialized;
            private MapBuffer<IResourceAssignment, int> periodIndexes;
            private Period[] periods;
            private CapElement[] capElements;
            private double[] neutralCapFactors;
            /// <summary>
            /// Gate that EnsureValid requests wait on until Initialize publishes the data; created
            /// on first wait.
            /// </summary>
            private object initWait;

            /// <summary>
            /// Cap group: its burden provider, the heads of its period and assignment lists, and
            /// whether its factors are final.
            /// </summary>
            private struct Group
            {
                public BurdenRateProvider BurdenRateProvider;
                public int PeriodIndex;
                public int AssignmentIndex;
                public bool Processed;
                public bool CapPerHead;
            }

            /// <summary>
            /// Node in a group's assignment list.
            /// </summary>
            private struct Assignment
            {
                public IResourceAssignment Item;
                public int NextIndex;
            }

            /// <summary>
            /// A group's cap year: its calendar window, its slices of the cap elements and of the
            /// provider's cap buffer, and the next older period in the group.
            /// </summary>
            private struct Period
            {
                public int Year;
                public TimePeriod Months;
                public int ElementIndex;
                public int ProviderElementIndex;
                public int ElementsCount;
                public int NextIndex;
            }

            /// <summary>
            /// A capped burden element position with its factor, 1 until capped, and the frame
            /// where a depletion cap ran out.
            /// </summary>
            private struct CapElement
            {
                public int AlgoElement;
                public double Factor;
                public TimeFrame PartialPeriod;
            }

            /// <summary>
            /// Builds cap groups and computes their factors, either one group per worker step or on
            /// demand.
            /// </summary>
            private class Calculator
            {
                private CapFactorManager manager;
                private CallaTiaManager owner;
                private SetBuffer<IResourceAssignment> groupSet;
                internal MapBuffer<IResourceAssignment, int> periodIndexes;
                private Group[] groups;
                private Assignment[] assignments;
                private Period[] periods;
                private CapElement[] capElements;
                private int currentGroupIndex;
                private int[] cappedElements;

                public Calculator(CapFactorManager manager)
                {
                    this.manager = manager;
                    this.owner = manager.owner;
                }

                /// <summary>
                /// Builds groups from every task assignment when the algorithm has capped elements.
                /// Assignments and periods live in arrays linked per group through NextIndex,
                /// newest first. For each new cap year of a group the provider's caps are fetched
                /// and copied as cap elements with factor 1. The arrays are finally trimmed to
                /// their used length.
                /// </summary>
                public void Initialize()
                {
                    periodIndexes = new MapBuffer<IResourceAssignment, int>();

                    if(owner.algorithmManager.Algorithm == null)
                        return;

                    cappedElements = System.Linq.Enumerable.ToArray(GetCappedElements());

                    if(cappedElements.Length == 0)
                        return;

                    groupSet = new SetBuffer<IResourceAssignment>(CapFactorManager.ResourceAssignmentComparer.Instance);

                    int totalAssignments = 0;
                    int totalPeriods = 0;
                    int totalElements = 0;

                    foreach(var assignment in from task in owner.Proposal.Tasks.items from assignment in task.ResourceAssignments.items select assignment)
                    {
                        var groupIndex = AddGroup(assignment);
                        if(groupIndex >= 0)
                        {
                            AddAssignment(groupIndex, assignment, ref totalAssignments);

                            var provider = groups[groupIndex].BurdenRateProvider;
                            if(provider != null)
                            {
                                int currYear = 0;
                                int lastPeriodIndex = -1, firstPeriodIndex = -1;
                                // Spread frames are walked in order, and a period is added each
                                // time the cap year changes.
                                foreach(var item in assignment.Spread.Periods)
                                {
                                    var nextYear = manager.GetCapYear(item);
                                    if(currYear != nextYear)
                                    {
                                        currYear = nextYear;

                                        bool added;
                                        lastPeriodIndex = AddPeriod(groupIndex, currYear, ref totalPeriods, out added);

                                        // Keeps the highest period index among this assignment's
                                        // years; since periods are prepended, a walk of the
                                        // group's list starting there begins at the newest of
                                        // them.
                                        if(firstPeriodIndex < lastPeriodIndex)
                                            firstPeriodIndex = lastPeriodIndex;

                                        if(added)
                                        {
                                            var element = provider.GetCaps(currYear);
                                            if((periods[lastPeriodIndex].ElementsCount = element.Item2) > 0)
                                            {
                                                periods[lastPeriodIndex].ProviderElementIndex = element.Item1;
                                                periods[lastPeriodIndex].ElementIndex = totalElements;
                                                periods[lastPeriodIndex].Months = element.Item3;

                                                EnsureCapacity(ref capElements, totalElements + element.Item2 - 1);

                                                for(int i = 0; i < element.Item2; i++)
                                                {
                                                    capElements[totalElements].AlgoElement = provider.CapBuffer[element.Item1 + i].Key;
                                                    capElements[totalElements].Factor = 1;
                                                    totalElements++;
                                                }
                                            }
                                        }
                                    }
                                }

                                periodIndexes.Add(assignment, firstPeriodIndex);
                            }
                        }
                    }

                    System.Array.Resize(ref periods, totalPeriods);
                    System.Array.Resize(ref assignments, totalAssignments);
                    System.Array.Resize(ref capElements, totalElements);
                }
                
                /// <summary>
                /// Computes the factors of the item's group on demand, so a caller waiting on one
                /// assignment does not wait for every group.
                /// </summary>
                public void EnsureValidFactors(IResourceAssignment item)
                {
                    int groupIndex = groupSet.IndexOf(item);
                    if(groupIndex < 0)
                        return;

                    if(!groups[groupIndex].Processed)
                        ProcessGroup(groupIndex);
                }

                /// <summary>
                /// Publishes the lookup map and the arrays to the manager, whose factor providers
                /// read them.
                /// </summary>
                internal void SetData(CapFactorManager manager)
                {
                    manager.periodIndexes = periodIndexes;
                    manager.periods = periods;
                    manager.capElements = capElements;
                }

                /// <summary>
                /// Positions of the regular burden elements whose type supports caps.
                /// </summary>
                private IEnumerable<int> GetCappedElements()
                {
                    return owner.algorithmManager.Algorithm.BurdenCostElements.Regular.Where(item => item.Type.SupportsCap()).Select(item => item.Position);
                }

                /// <summary>
                /// Skips groups already finished on demand, processes one, and reports whether any
                /// remain.
                /// </summary>
                public bool ProcessNext()
                {
                    while(currentGroupIndex < groupSet.Count)
                    {
                        if(!groups[currentGroupIndex].Processed)
                            break;

                        currentGroupIndex++;
                    }

                    if(currentGroupIndex == groupSet.Count)
                        return false;

                    ProcessGroup(currentGroupIndex++);
                    return currentGroupIndex < groupSet.Count;
                }

                /// <summary>
                /// For each period of the group that has caps, costs each assignment frame by frame
                /// with the factors as they stand and sums each capped element's cost, by period
                /// and, for Depletion, by frame. Elements are checked in order, and once one is
                /// capped the later elements are summed again, because their costs can change with
                /// the new factor. Per-head caps multiply the cap by the equivalent heads summed
                /// over the period.
                /// </summary>
                private void ProcessGroup(int groupIndex)
                {
                    var unit = owner.Proposal.Timescale;
                    bool capPerHead = groups[groupIndex].CapPerHead;
                    int periodIndex = groups[groupIndex].PeriodIndex;

                    while(periodIndex >= 0)
                    {
                        var period = periods[periodIndex];
                        if(period.ElementsCount != 0)
                        {
                            var period2 = period.Months.ConvertTo(unit);

                            // Column 0 holds the period total; Depletion adds one column per frame
                            // in the proposal timescale.
                            double[,] amounts = new double[period.ElementsCount, 1 +
                                (owner.Info.CapMethod == CapMethod.Depletion ? period2.Duration : 0)];

                            double equivalentHeads = 0;
                            bool update = true;

                            for(int elementIndex = 0; elementIndex < period.ElementsCount; elementIndex++)
                            {
                                if(update)
                                {
                                    var assignmentIndex = groups[groupIndex].AssignmentIndex;
                                    while(assignmentIndex >= 0)
                                    {
                                        var assignment = assignments[assignmentIndex].Item;
                                        var costInfoManager = owner.costInfoManager;
                                        foreach(var item in (capPerHead ? assignment.EquivalentHeadsSpread : assignment.Spread).GetIterator(period2))
                                        {
                                            var info = costInfoManager.GetCost(assignment, item.Key, null, BurdenBaseInfo.None, CapFactorExtractMethod.AsIs, EstimateType.MostLikely);
                                            for(int i = elementIndex; i < period.ElementsCount; i++)
                                            {
                                                double amount = info.BurdenCost(capElements[period.ElementIndex + i].AlgoElement);
                                                amounts[i, 0] += amount;

                                                if(owner.Info.CapMethod == CapMethod.Depletion)
                                                    amounts[i, 1 + (item.Key - period2.Start.Value)] += amount;
                                            }

                                            if(capPerHead)
                                                equivalentHeads += item.Value;
                                        }

                                        assignmentIndex = assignments[assignmentIndex].NextIndex;
                                    }

                                    update = false;
                                }

                                double totalAmounts = amounts[elementIndex, 0];
                                double maxAmount = groups[groupIndex].BurdenRateProvider.CapBuffer[period.ProviderElementIndex + elementIndex].Value;

                                if(capPerHead)
                                    maxAmount *= equivalentHeads;

                                // With Factor, one ratio is used, so a cap of 100 over 120 gives
                                // 0.833. With Depletion, frames use up the cap in order, and the
                                // first frame that exceeds what is left gets left / frame cost and
                                // is recorded as the partial frame. For example, a cap of 100 with
                                // 40 per frame leaves 60, then 20, so the third frame gets 0.5.
                                if(totalAmounts > maxAmount)
                                {
                                    if(owner.Info.CapMethod == CapMethod.Depletion)
                                    {
                                        for(int i = 1; i <= period2.Duration; i++)
                                        {
                                            double currentAmount = amounts[elementIndex, i];
                                            if(maxAmount < currentAmount)
                                            {
                                                capElements[period.ElementIndex + elementIndex].PartialPeriod = period2.Start.Value + (i - 1);
                                                capElements[period.ElementIndex + elementIndex].Factor = maxAmount / currentAmount;
                                                break;
                                            }

                                            maxAmount -= currentAmount;
                                        }
                                    }
                                    else
                                        capElements[period.ElementIndex + elementIndex].Factor = maxAmount / totalAmounts;

                                    // Triggers the re-sum for later elements, whose rows and head
                                    // count are cleared.
                                    update = true;

                                    for(int i = elementIndex + 1; i < period.ElementsCount; i++)
                                        for(int j = 0; j < amounts.GetLength(1); j++)
                                            amounts[i, j] = 0;

                                    equivalentHeads = 0;
                                }
                            }
                        }

                        periodIndex = periods[periodIndex].NextIndex;
                    }

                    groups[groupIndex].Processed = true;
                }

                /// <summary>
                /// Returns -1 for an assignment without a resource or burden pool. The pool comes
                /// from the card provider in card-rate mode, otherwise from the assignment, the
                /// resource provider or the task. A new group caps per head only when the proposal
                /// does and the assignment is hourly.
                /// </summary>
                private int AddGroup(IResourceAssignment item)
                {
                    var info = item.Info;
                    if(info.Resource == null)
                        return -1;

                    var burdenPool = owner.cardRateManager == null ? ((info.GetBurdenPool() ?? owner.resourceRateManager.GetProvider((Resource) info.Resource)?.BurdenPool) ?? item.Task.DataBuffer.BurdenPool) : owner.cardRateManager.GetProvider(info.Resource)?.BurdenPool;
                    if(burdenPool == null)
                        return -1;

                    bool isNew;
                    int index = groupSet.AddOrIndexOf(item, out isNew);
                    if(isNew)
                    {
                        EnsureCapacity(ref groups, index);
                        groups[index] = new Group
                        {
                            BurdenRateProvider = owner.burdenRateManager.GetProvider(burdenPool),
                            AssignmentIndex = -1,
                            PeriodIndex = -1,
                            CapPerHead = owner.Info.CapPerHead && item.Info.RateType == RateType.Hours
                        };
                    }

                    return index;
                }

                /// <summary>
                /// Prepends the assignment to the group's list.
                /// </summary>
                private void AddAssignment(int groupIndex, IResourceAssignment item, ref int count)
                {
                    EnsureCapacity(ref assignments, count);
                    assignments[count] = new Assignment { Item = item, NextIndex = groups[groupIndex].AssignmentIndex };
                    groups[groupIndex].AssignmentIndex = count;
                    count++;
                }

                private int GetPeriodIndex(int firstIndex, int year)
                {
                    int index = firstIndex;
                    while(index >= 0)
                    {
                        if(periods[index].Year == year)
                            return index;

                        index = periods[index].NextIndex;
                    }

                    return -1;
                }

                /// <summary>
                /// Finds the group's period for the year or prepends a new one, reporting whether
                /// it was added.
                /// </summary>
                private int AddPeriod(int groupIndex, int year, ref int count, out bool added)
                {
                    added = false;
                    int index = groups[groupIndex].PeriodIndex;
                    while(index >= 0)
                    {
                        if(periods[index].Year == year)
                            return index;

                        index = periods[index].NextIndex;
                    }

                    added = true;
                    EnsureCapacity(ref periods, count);
                    periods[count] = new Period { Year = year, ElementIndex = -1, NextIndex = groups[groupIndex].PeriodIndex };
                    groups[groupIndex].PeriodIndex = count;
                    return count++;
                }

                /// <summary>
                /// Grows the array to 256 slots, or to one and a half times the index for larger
                /// indexes; for example, index 300 gives 450.
                /// </summary>
                private static void EnsureCapacity<T>(ref T[] items, int minIndex)
                {
                    if(items == null || items.Length <= minIndex)
                        Array.Resize(ref items, minIndex < 256 ? 256 : minIndex + minIndex / 2);
                }
            }

            /// <summary>
            /// Runs on the worker at step 8. It builds and publishes the cap data, marks it
            /// initialized, and wakes threads waiting in GetProvider.
            /// </summary>
            public void Initialize()
            {
                fiscalOffset = owner.burdenRateManager.CapFiscalOffset;
                calculator = new Calculator(this);
                calculator.Initialize();
                calculator.SetData(this);
                calculatorInitialized = true;

                var gate = initWait;
                if(gate != null)
                {
                    lock(gate)
                    {
                        initWait = null;
                        Monitor.PulseAll(gate);
                    }
                }
            }

            /// <summary>
            /// Drops the calculator once every group is done, so later EnsureValid requests use the
            /// stored factors directly.
            /// </summary>
            public bool ProcessNext()
            {
                if(calculator == null)
                    return false;

                if(calculator.ProcessNext())
                    return true;

                calculator = null;
                return false;
            }

            /// <summary>
            /// Calendar year of the frame; with a cap fiscal offset, the year of its first month
            /// after shifting by that offset.
            /// </summary>
            internal int GetCapYear(TimeFrame timescaledPeriod)
            {
                if(fiscalOffset == 0)
                    return timescaledPeriod.Year;

                var monthPeriod = timescaledPeriod.StartMonth;
                monthPeriod = monthPeriod.Shift(fiscalOffset);
                return monthPeriod.Year;
            }

            /// <summary>
            /// Twelve months starting the offset before month 1 of capYear, using the proposal's
            /// fiscal offset when caps have none. The window is converted to the proposal unit and
            /// clipped to the proposal period, so windows at the proposal's edges can be shorter
            /// and lead to prorated caps.
            /// </summary>
            internal TimePeriod GetCalendarPeriod(int capYear)
            {
                int yearOffset = fiscalOffset;
                if(yearOffset == 0)
                    yearOffset = owner.Info.Timescale.FiscalOffset;

                var yearStart = TimeFrame.FromMonth(capYear, 1);
                var calendarPeriod = new TimePeriod(yearStart.Shift(-yearOffset), 12);
                calendarPeriod = calendarPeriod.ConvertTo(owner.Info.Period.Unit);
                return calendarPeriod.Intersect(owner.Info.Period);
            }

            /// <summary>
            /// Returns neutral factors when caps are ignored or none exist. EnsureValid starts the
            /// worker if needed and, while the cap data is uninitialized, gives up the model gate,
            /// waits on initWait and re-enters after each wake. It then finishes the assignment's
            /// group if that group is still pending. Assignments outside any capped group get
            /// neutral factors.
            /// </summary>
            public FactorProvider GetProvider(IResourceAssignment item, CapFactorExtractMethod cfeMethod)
            {
                if(cfeMethod == CapFactorExtractMethod.Ignore || !owner.burdenRateManager.HasCappedElements)
                    return NeutralFactorProvider;

                if(cfeMethod == CapFactorExtractMethod.EnsureValid)
                {
                    owner.StartUpdateManager();

                    while(!calculatorInitialized)
                    {
                        var gate = initWait = initWait ?? new object();
                        var context = Workspace.SynchronizationContext.Current;
                        var accessGate = owner.Proposal.DataManager.modelGate;

                        int state = accessGate.Release();
                        try
                        {
                            lock(gate)
                                Monitor.Wait(gate);
                        }
                        finally
                        {
                            accessGate.Enter(state, context);
                        }
                    }

                    if(calculator != null)
                        calculator.EnsureValidFactors(item);
                }

                int periodIndex;
                if(!periodIndexes.TryGetValue(item, out periodIndex))
                    return NeutralFactorProvider;

                return new FactorProvider(this, periodIndex);
            }

            /// <summary>
            /// A new provider with period index -1, meaning no cap period.
            /// </summary>
            public FactorProvider NeutralFactorProvider
            { get { return new FactorProvider(this); } }

            internal partial struct FactorProvider
            {
                /// <summary>
                /// Manager whose cap elements the factors are read from.
                /// </summary>
                private CapFactorManager owner;
                /// <summary>
                /// First cap period of the assignment's group, or -1 for neutral factors.
                /// </summary>
                private int periodIndex;

                public FactorProvider(CapFactorManager owner, int periodIndex)
                {
                    this.owner = owner;
                    this.periodIndex = periodIndex;
                }

                public FactorProvider(CapFactorManager owner) : this(owner, -1)
                {}
            }

            /// <summary>
            /// One factor of 1 per burden element, created once and reused.
            /// </summary>
            private double[] GetNeutralCapFactors()
            {
                if(neutralCapFactors == null)
                {
                    neutralCapFactors = new double[owner.algorithmManager.Algorithm.burdenCostElements.Count];
                    for(int i = 0; i < neutralCapFactors.Length; i++)
                        neutralCapFactors[i] = 1;
                }

                return neutralCapFactors;
            }
        }
    }
}
