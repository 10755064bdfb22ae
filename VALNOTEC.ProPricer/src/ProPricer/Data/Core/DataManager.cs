/*
 * Connects the client object model to a data server session. It runs each server command one at a
 * time, keeps a client-side table of server locks, and applies the server's model modifications
 * under a thread gate. Every round trip goes through ExecuteServerCommand. That method waits for
 * the server gate, runs the command, queues any modifications in the response, and lets the
 * calling thread apply them while holding modelGate. Callers of ExecuteServerCommand may pass a
 * callback that runs once the server gate is open again and before any error is rethrown.
 * LockManager and DataTransactionManager use it to accept or roll back lock changes. Lock changes
 * are sent through server commands, and transaction commits combine lock releases with the
 * modifications to apply.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VALNOTEC.ProPricer.Client;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Registration;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using static VALNOTEC.Core.Collections.Algorithms;
using VALNOTEC.ProPricer.Model;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// Owns one server session plus the lock, transaction, workspace and large-object managers
    /// built on it; a nested manager reaches back to it for server calls and for the workspace.
    /// </summary>
    internal sealed class DataManager
    {
        /// <summary>
        /// Gate that guards access to the client model; it is re-entrant per thread and counts
        /// nested entries, so it can be given up for a whole server call and re-entered with the
        /// same count afterwards.
        /// </summary>
        internal readonly AccessGate modelGate = new AccessGate();
        /// <summary>
        /// Lets only one thread run a server command at a time; it starts signaled so the first
        /// WaitOne passes, and ExecuteServerCommand sets it again once the session call returns.
        /// </summary>
        private AutoResetEvent serverGate = new AutoResetEvent(true);
        private IDataServerClientSession session;
        private LockManager lockManager;
        private DataTransactionManager transactionManager;
        private Workspace workspace;
        private LobStorageManager lobStorageManager;
        /// <summary>
        /// Guards modificationQueue, applyModificationsPending and modificationsAvailablePending,
        /// which the server-call thread and the delayed modification fetch both touch.
        /// </summary>
        private object applyModificationsGate = new object();
        /// <summary>
        /// Modification lists taken from responses, in arrival order, waiting to be applied to the
        /// workspace.
        /// </summary>
        private DequeBuffer<ModificationList> modificationQueue = new DequeBuffer<ModificationList>(0);
        /// <summary>
        /// Cancels the delayed modification fetch started by the latest ModificationsAvailable
        /// call; it is null when no fetch is waiting.
        /// </summary>
        private CancellationTokenSource modificationsAvailablePending;
        /// <summary>
        /// Static, so it counts server commands run by every DataManager in the process.
        /// </summary>
        internal static int RoundTrips;
        /// <summary>
        /// True while one thread drains modificationQueue; other threads that add to the queue in
        /// the meantime leave the draining to that thread.
        /// </summary>
        private bool applyModificationsPending;

        internal DataManager(IDataServerClientSession session)
        {
            this.session = session;
            this.lockManager = new LockManager(this);
            this.transactionManager = new DataTransactionManager(this);
            this.lobStorageManager = new LobStorageManager();
            this.EditManager = new BOEditManager();
        }

        /// <summary>
        /// Creates the workspace on first call and returns the same instance after that, until
        /// Dispose clears it.
        /// </summary>
        internal Workspace OpenWorkspace()
        {
            EnsureIsNotDisposed();
            return workspace ?? (workspace = new Workspace(this));
        }

        internal LobStorageManager LobStorageManager
        {
            get { return lobStorageManager; }
        }

        internal bool IsDisposed { get; private set; }

        internal void EnsureIsNotDisposed()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        /// <summary>
        /// Sets IsDisposed before releasing anything, so a second call returns at once and
        /// EnsureIsNotDisposed rejects new workspace requests during teardown.
        /// </summary>
        internal void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            DisposeHelper.Dispose(ref session);
            DisposeHelper.Dispose(ref lockManager);
            DisposeHelper.Dispose(ref lobStorageManager);
            workspace = null;
        }

        public BOEditManager EditManager { get; private set; }

        public Transaction ActiveTransaction
        {
            get { return transactionManager.ActiveTransaction; }
            internal set { transactionManager.ActiveTransaction = value; }
        }

        /// <summary>
        /// Returns a nested transaction when one is already active, otherwise a new top-level one;
        /// see DataTransactionManager.
        /// </summary>
        public Transaction BeginTransaction()
        {
            return transactionManager.BeginTransaction();
        }

        /// <summary>
        /// Blocks until the lock manager's own gate is free and throws LockException when the
        /// server reports a conflict.
        /// </summary>
        public LockSet PutLocks(LockRequest request)
        {
            return lockManager.PutLocks(request);
        }

        public DataContainer<DataRecord<TData>> GetEntityDataSet<TEntity, TData>(Optional<EntityId> parentId, CoreDataFlags flags)
            where TEntity : BusinessEntity where TData : CoreEntityData
        {
            return ExecuteServerCommand(new ServerCommand.GetEntityDataSet<TEntity, TData>(parentId, flags));
        }

        /// <summary>
        /// Runs the command through the non-generic overload and then reads the result that the
        /// command stored on itself.
        /// </summary>
        public DataRecord2<TData>[] GetEntityMultiDataSet<TEntity, TData>(SetBuffer<EntityId> idSet, CoreDataFlags flags)
            where TEntity : BusinessEntity where TData : CoreEntityData
        {
            var command = new ServerCommand.GetEntityMultiDataSet<TEntity, TData>(idSet, flags);
            ExecuteServerCommand((ServerCommand)command);
            return command.Result;
        }

        public DataContainer<DataRecord3<TData>> GetEntityRootDataSet<TEntity, TData>(EntityId rootId, CoreDataFlags flags)
            where TEntity : BusinessEntity where TData : CoreEntityData
        {
            return ExecuteServerCommand(new ServerCommand.GetEntityRootDataSet<TEntity, TData>(rootId, flags));
        }

        public TData GetEntityData<TEntity, TData>(EntityId id, CoreDataFlags flags) 
            where TEntity : BusinessEntity where TData : CoreEntityData
        {
            return ExecuteServerCommand(new ServerCommand.GetEntityData<TEntity, TData>(id, flags));
        }

        public EntityId GetEntityParentId<TEntity>(EntityId id)
        {
            return ExecuteServerCommand(new ServerCommand.GetEntityParentId<TEntity>(id));
        }

        public DataRecord2<TData> GetEntityInfo<TEntity, TData>(EntityId id, CoreDataFlags flags)
            where TEntity : BusinessEntity where TData : CoreEntityData
        {
            return ExecuteServerCommand(new ServerCommand.GetEntityInfo<TEntity, TData>(id, flags));
        }

        public ProposalContent OpenProposal(EntityId id)
        {
            return ExecuteServerCommand(new ServerCommand.OpenProposal(id));
        }

        public ProposalContent GetProposalEntities(EntityId proposalId)
        {
            return ExecuteServerCommand(new ServerCommand.GetProposalEntities(proposalId));
        }

        public void CloseProposal(EntityId id)
        {
            ExecuteServerCommand(new ServerCommand.CloseProposal(id));
        }

        public ProposalMaterialContent GetProposalMaterialContent(EntityId proposalId)
        {
            return ExecuteServerCommand(new ServerCommand.GetProposalMaterialContent(proposalId));
        }

        public ProposalRateCardContent GetProposalRateCardContent(EntityId proposalId)
        {
            return ExecuteServerCommand(new ServerCommand.GetProposalRateCardContent(proposalId));
        }

        public TResult ExecuteServerCommand<TResult>(ServerFunction<TResult> command) where TResult : IDataUnit
        {
            return ExecuteServerCommand(command, null);
        }

        /// <summary>
        /// Runs the command and, once any error has been checked, returns the result that the
        /// command holds; onExecuted runs before a server error is rethrown.
        /// </summary>
        public TResult ExecuteServerCommand<TResult>(ServerFunction<TResult> command, Action onExecuted) where TResult : IDataUnit
        {
            ExecuteServerCommand((ServerCommand)command, onExecuted);
            return command.Result;
        }

        /// <summary>
        /// Commits a transaction by sending its modifications together with the lock releases. When
        /// there are no modifications, only the lock command is sent, and when there is no lock
        /// change either, Commit accepts at once without a server call.
        /// </summary>
        private void CommitTransaction(ModificationList modifications, IEnumerable<LockSet> locks, bool isReentrant)
        {
            var transaction = lockManager.BeginReleaseLocks(locks);
            // Hands the lock update to ApplyModifications so that both travel in one server
            // command.
            var command = modifications.Count != 0 ? new ServerCommand.ApplyModifications(modifications, transaction.Command, isReentrant) : transaction.Command;
            Commit(command, transaction);
            // Runs only when Commit returned without throwing, so a failed commit leaves the
            // proposal's modification date unchanged.
            if (modifications.ContainsProposalUpdates)
            {
                var proposal = workspace.Proposals.Find(modifications.ModifiedProposalId);
                if (proposal != null)
                    proposal.SetModificationDate(modifications.ApplyDateTime);
            }
        }

        /// <summary>
        /// Used when a lock set is disposed outside a transaction: it sends only the lock-release
        /// command.
        /// </summary>
        private void ReleaseLocks(IEnumerable<LockSet> lockSets)
        {
            var transaction = lockManager.BeginReleaseLocks(lockSets);
            Commit(transaction.Command, transaction);
        }

        /// <summary>
        /// Carries the lock sets being released and the server command that reports the new lock
        /// state; Command stays null when no lock type changed.
        /// </summary>
        private struct ReleaseLockTransaction
        {
            public IEnumerable<LockSet> LockSets;
            public ServerCommand Command;
        }

        /// <summary>
        /// Ends a release that BeginReleaseLocks started, which holds the lock manager's gate. With
        /// no command the release is accepted at once; otherwise the callback decides after the
        /// server call. Either way Accept or Abort runs exactly once and opens the gate again.
        /// </summary>
        private void Commit(ServerCommand command, ReleaseLockTransaction lockTransaction)
        {
            if (command == null)
                lockManager.AcceptReleaseLocks(lockTransaction);
            else
                ExecuteServerCommand(command,
                    () =>
                    {
                        // A closed session also counts as success, so the client drops its lock
                        // entries instead of keeping locks that can no longer be released on the
                        // server.
                        if (command.Response.Exception == null || command.Response.Exception is DataServerSessionClosedException)
                            lockManager.AcceptReleaseLocks(lockTransaction);
                        else
                            lockManager.AbortReleaseLocks(lockTransaction);
                    });
        }

        /// <summary>
        /// Debounces modification notices: each call cancels the fetch that is still waiting and
        /// starts a new one, so a burst of notices within 500 ms leads to a single GetModifications
        /// call.
        /// </summary>
        internal System.Threading.Tasks.Task ModificationsAvailable()
        {
            CancellationTokenSource cts;
            lock (applyModificationsGate)
            {
                cts = modificationsAvailablePending;
                if (cts != null)
                    cts.Cancel();
                // Stored under the same lock that ExecuteServerCommand uses to cancel it, so a
                // round trip that starts in the meantime can cancel this fetch too.
                this.modificationsAvailablePending = cts = new CancellationTokenSource();
            }
            OnModificationsAvailable(cts.Token);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs without being awaited. The cancellation that ends Task.Delay early, and any error
        /// from the fetch, are caught and dropped here so they never escape the async void method.
        /// </summary>
        private async void OnModificationsAvailable(CancellationToken ct)
        {
            try
            {
                if (ct.IsCancellationRequested)
                    return;
                await Task.Delay(500, ct).ConfigureAwait(false);
                if (ct.IsCancellationRequested)
                    return;
                // Goes through the normal command path, so the modifications it returns are queued
                // and applied like those of any other command.
                ExecuteServerCommand(new ServerCommand.GetModifications());
            }
            catch
            {
            }
        }

        /// <summary>Executes server a command in a safe fashion.</summary>
        /// <param name="command">The command.</param>
        public void ExecuteServerCommand(ServerCommand command)
        {
            ExecuteServerCommand(command, null);
        }

        /// <summary>
        /// Runs one command after another: it gives up the model gate for re-entrant commands,
        /// waits for the server gate, and cancels any pending modification fetch because this round
        /// trip goes to the server anyway. It then stores session errors on the response, queues
        /// the modifications returned, opens the server gate, runs onExecuted, re-enters the model
        /// gate and applies queued modifications. It rethrows the stored error only at the very
        /// end, so callbacks and modification handling always run first.
        /// </summary>
        public void ExecuteServerCommand(ServerCommand command, Action onExecuted)
        {
            var actionTarget = SynchronizationContext.Current as INotifyDataServerAction;
            // For a re-entrant command the calling thread fully leaves the model gate while it
            // waits for the server, so other threads can use the model; the returned count is used
            // later to re-enter the gate at the same nesting depth.
            int modelGateExitCount = command.IsReentrant ? modelGate.Release() : 0;
            serverGate.WaitOne();
            // When the current synchronization context implements INotifyDataServerAction, it is
            // told when the command starts and ends, for example to show progress.
            if (actionTarget != null)
                actionTarget.BeginAction(command.Type);

            lock (applyModificationsGate)
            {
                var cts = modificationsAvailablePending;
                if (cts != null)
                {
                    modificationsAvailablePending = null;
                    cts.Cancel();
                }
            }

            RoundTrips++;

            try
            {
                session.Execute(command);
            }
            catch (DataServerSessionClosedException error)
            {
                // Commands that ignore a closed connection finish with no error, so callers see an
                // empty response instead of an exception.
                if (!command.IgnoreConnectionClosedException)
                    command.Response.Exception = error;
            }
            catch (Exception error)
            {
                command.Response.Exception = error;
            }

            bool queued = false;
            if (command.Response.Modifications != null && command.Response.Modifications.Length != 0)
            {
                lock (applyModificationsGate)
                {
                    // The queue is filled under the lock. The thread that switches
                    // applyModificationsPending from false to true is the only one that drains it,
                    // so modifications that arrive at the same time are applied one after another
                    // and in order.
                    modificationQueue.AddRangeToBack(command.Response.Modifications);
                    if (!applyModificationsPending)
                        queued = applyModificationsPending = true;
                }
            }

            if (actionTarget != null)
                actionTarget.EndAction(command.Type);

            // Opened before the callback and before modifications are applied, so other server
            // calls can go ahead while this thread updates the model.
            serverGate.Set();


            // Runs after the server gate is open and before the model gate is re-entered; both
            // lock-manager callbacks open the lock manager's gate here.
            if (onExecuted != null)
                onExecuted();

            // Restores the nesting depth from before the call, e.g. a thread that had entered
            // twice leaves through Release with 2 and re-enters with Enter(2).
            if (modelGateExitCount != 0 && command.IsReentrant)
                modelGate.Enter(modelGateExitCount);

            // The draining thread must hold the model gate. When it did not give up the gate
            // before the call, it takes one entry just for the drain and leaves that entry
            // afterwards.
            if (queued)
            {
                // Apply queued updates in the client context
                if (modelGateExitCount == 0)
                    modelGate.Enter(1);

                while (true)
                {
                    ModificationList modifications;
                    lock (applyModificationsGate)
                    {
                        // Clearing applyModificationsPending under the same lock that adds to the
                        // queue makes sure a list added after the last removal starts a new drain
                        // on some thread.
                        if (!modificationQueue.TryRemoveFromFront(out modifications))
                        {
                            applyModificationsPending = false;
                            break;
                        }
                    }

                    try
                    {
                        // An error in one modification list is dropped so the lists after it are
                        // still applied.
                        ModificationManager.ApplyModifications(modifications, workspace);
                    }
                    catch
                    {
                    }
                }

                if (modelGateExitCount == 0)
                    modelGate.Exit(1);
            }

            if (command.Response.Exception != null)
                throw TranslateServerException(command.Response.Exception);
        }

        /// <summary>
        /// Turns a server-side proposal access error into the client ProposalAccessException, which
        /// also gets the workspace; any other exception is returned as it is.
        /// </summary>
        private Exception TranslateServerException(Exception source)
        {
            var accessEx = source as ServerProposalAccessException;
            if (accessEx != null)
                return new ProposalAccessException(accessEx, workspace);
            return source;
        }

        public Stream GetStream(LobCategory category, EntityId id)
        {
            return session.GetStream(category, id);
        }

        internal DequeBuffer<EntityId> OpenChatSession()
        {
            return session.OpenChatSession();
        }

        internal void UpdateChatUserStatus(EntityId userId, ChatUserStatus status)
        {
            // Does nothing when the workspace has no chat object or the chat has no user list yet.
            workspace.chat?.users?.Update(userId, status);
        }

        internal void ReceiveChatMessage(ChatMessageData data)
        {
            workspace.chat?.OnMessageReceived(data);
        }

        internal void SendChatMessage(ChatMessageData data)
        {
            session.SendChatMessage(data);
        }

        internal bool ProposalResourceFieldExists(string name)
        {
            return ExecuteServerCommand(new ServerCommand.ProposalResourceFieldExists(name)).Value;
        }

        /// <summary>
        /// Gets its answer by an explicit cast of the command result to bool, while
        /// ProposalResourceFieldExists reads .Value instead.
        /// </summary>
        internal bool ResourceField_HasRegExUsage(EntityId fieldId)
        {
            return (bool)ExecuteServerCommand(new ServerCommand.ResourceField_HasRegExUsage(fieldId));
        }

        /// <summary>
        /// Re-entrant gate built on Monitor with this object as the lock. OwnerThreadId records the
        /// thread holding the monitor and EnterCount records the nesting depth, so entry from the
        /// owning thread only adds to the count. The monitor is released only when the count gets
        /// back to zero.
        /// </summary>
        internal class AccessGate
        {
            private int EnterCount;

            /// <summary>
            /// Number of threads blocked in EnterCore with a non-zero timeout; it is changed only
            /// through Interlocked.
            /// </summary>
            internal int WaiterCount;

            /// <summary>
            /// Thread id of the current holder, or -1 when the gate is free.
            /// </summary>
            private int OwnerThreadId = -1;

            public bool IsEntered
            {
                get { return OwnerThreadId == Thread.CurrentThread.ManagedThreadId; }
            }

            public void Enter(int count)
            {
                Enter(count, Workspace.SynchronizationContext.Default);
            }

            /// <summary>
            /// When EnterCore fails to get the monitor within the context's timeout, Enter throws
            /// OperationCanceledException and the count stays unchanged.
            /// </summary>
            public void Enter(int count, Workspace.SynchronizationContext context)
            {
                int currentThreadId = Thread.CurrentThread.ManagedThreadId;
                // We can skip the acquire gate operation if we are already in the proper mode.
                // This way, the gate object can be acquired multiple times in the same thread.
                if (OwnerThreadId != currentThreadId)
                {
                    // Not in the mode - acquire the gate lock
                    if (!EnterCore(context))
                        throw new OperationCanceledException();
                    // Now we can change the value.
                    OwnerThreadId = currentThreadId;
                }
                // Track the entry nesting level so that method Exit() 
                // can releaase the lock only when all references are released.
                EnterCount += count;
            }

            /// <summary>
            /// A zero WaitTimeout means one non-blocking try. Otherwise it makes a quick try when
            /// nobody seems to hold the gate, then registers as a waiter and blocks for up to the
            /// timeout.
            /// </summary>
            private bool EnterCore(Workspace.SynchronizationContext context)
            {
                bool acquired = false;
                try
                {
                    var millisecondsTimeout = context.WaitTimeout;
                    if (millisecondsTimeout == 0)
                    {
                        Monitor.TryEnter(this, 0, ref acquired);
                        return acquired;
                    }

                    // The server threads keep entering and exiting the gate really fast, which
                    // hinders the UI thread acquisition via Monitor.TryEnter. If the gate is
                    // not yet acquired by any thread try again before blocking.
                    if (EnterCount == 0)
                    {
                        Monitor.TryEnter(this, 0, ref acquired);
                        if (acquired)
                            return true;
                    }

                    // We keep track of all waiters so that the server threads know
                    // when the UI thread is waiting for this gate and must be given
                    // priority - without it the server threads hinder the recovery timer 
                    // makeing it impossible to detect and hide progress feedback on 
                    // server roundtrips.
                    Interlocked.Increment(ref WaiterCount);
                    try
                    {
                        Monitor.TryEnter(this, millisecondsTimeout, ref acquired);
                        return acquired;
                    }
                    finally
                    {
                        Interlocked.Decrement(ref WaiterCount);
                    }
                }
                catch
                {
                    // When an exception is thrown after the monitor was acquired, the monitor is
                    // released before rethrowing, so it is never left held without an owner
                    // record.
                    if (acquired)
                        Monitor.Exit(this);
                    throw;
                }
            }

            /// <summary>
            /// Must be called by the owning thread with counts that add up to those passed to
            /// Enter. For example, Enter(1) twice and then Exit(1) twice releases the monitor only
            /// on the second Exit.
            /// </summary>
            public void Exit(int count)
            {
                // Release the gate lock only when all calls to Enter are released
                if ((EnterCount -= count) == 0)
                {
                    OwnerThreadId = -1;
                    Monitor.Exit(this);
                }
            }

            /// <summary>
            /// Fully leaves the gate whatever the nesting depth and returns that depth, e.g. 3
            /// after three Enter(1) calls. It returns 0 and does nothing when the current thread
            /// does not own the gate, which ExecuteServerCommand uses to skip re-entering.
            /// </summary>
            internal int Release()
            {
                if (OwnerThreadId != Thread.CurrentThread.ManagedThreadId)
                    return 0;
                int exitCount = EnterCount;
                EnterCount = 0;
                OwnerThreadId = -1;
                Monitor.Exit(this);
                return exitCount;
            }
        }

        /// <summary>
        /// Applies one ModificationList to the workspace. Each list gets a new instance whose
        /// targets are set from the list's flags, and each item in the list calls back into the
        /// IModificationManager methods below.
        /// </summary>
        private sealed class ModificationManager : IModificationManager
        {
            private Workspace targetWorkspace;
            private Library targetLibrary;
            private Proposal targetProposal;

            private ModificationManager()
            {
            }

            public static void ApplyModifications(ModificationList modifications, Workspace target)
            {
                var manager = new ModificationManager();
                if (modifications.ContainsSystemModifications)
                    manager.targetWorkspace = target;
                if (modifications.ContainsLibraryModifications)
                    manager.targetLibrary = FindLibrary(target, modifications.ModifiedLibraryId);
                if (modifications.ContainsProposalModifications)
                    manager.targetProposal = FindProposal(target, modifications.ModifiedProposalId);
                foreach (var item in modifications)
                    item.Apply(manager);
                if (modifications.ContainsProposalUpdates)
                {
                    // When the list also had proposal modifications, the proposal found earlier is
                    // reused; otherwise it is looked up now only to update its modification date.
                    var proposal = manager.targetProposal ?? FindProposal(target, modifications.ModifiedProposalId);
                    if (proposal != null)
                        proposal.SetModificationDate(modifications.ApplyDateTime);
                }
            }

            /// <summary>
            /// Matches the global library first. Any other id is looked up as a proposal id and
            /// that proposal's library is returned, or null when there is no proposal or it has no
            /// library.
            /// </summary>
            private static Library FindLibrary(Workspace workspace, EntityId libraryId)
            {
                Library library = workspace.GlobalLibrary;
                if (library.Id == libraryId)
                    return library;
                Proposal proposal = FindProposal(workspace, libraryId);
                if (proposal != null)
                {
                    library = proposal.Library;
                    if (library != null)
                        return library;
                }
                return null;
            }

            private static Proposal FindProposal(Workspace workspace, EntityId proposalId)
            {
                return workspace.Proposals.Find(proposalId);
            }

            /// <summary>
            /// Sends a service call to the sub-entity manager of the part named by the context.
            /// Proposal and library calls are skipped when their target was not found or not set by
            /// the list's flags. Any other category goes to the workspace, whose target is set only
            /// when the list has system modifications.
            /// </summary>
            void IModificationManager.Execute<TService>(IDataServiceExecutor<TService> executor, ComponentCategory context)
            {
                if (context == ComponentCategory.Proposal)
                {
                    if (targetProposal != null)
                        targetProposal.SubEntityManager.ApplyModification(executor);
                }
                else if (context == ComponentCategory.Library)
                {
                    if (targetLibrary != null)
                        targetLibrary.SubEntityManager.ApplyModification(executor);
                }
                else
                    targetWorkspace.SubEntityManager.ApplyModification(executor);
            }

            void IModificationManager.CreateProposalLibrary(EntityId id, DateTime creationDate, LibraryData data)
            {
                // Creation time is converted to local time before it is stored as the proposal's
                // lock date.
                Proposal proposal = targetWorkspace.SubEntityManager.Proposal.Find(id);
                if (proposal != null)
                    proposal.DataBuffer.LockDate = creationDate.ToLocalTime();
            }

            void IModificationManager.UpdateProposalReferences(EntityId id, DequeBuffer<ReloTable> relocationTables)
            {
            }

            void IModificationManager.UpdateProposalLockedState(EntityId id, bool locked)
            {
                Proposal proposal = targetWorkspace.SubEntityManager.Proposal.Find(id);
                if (proposal != null)
                    proposal.UpdateLockedState(locked);
            }

            void IModificationManager.CreateWorkflowEntries(DataContainer<DataRecord2<WorkflowLogData>> entries)
            {
            }

            void IModificationManager.CreateChangeLogEntry(DataRecord<ChangeLogEntryData> entry)
            {
            }
        }

        /// <summary>
        /// Ties transactions to this DataManager so that committing a top-level transaction sends
        /// its modifications and lock releases to the server.
        /// </summary>
        private sealed class DataTransactionManager : TransactionManager
        {
            internal DataTransactionManager(DataManager owner)
            {
                this.Owner = owner;
            }

            public DataManager Owner { get; private set; }

            public Transaction BeginTransaction()
            {
                // When a transaction is already active, the new one is nested inside it instead of
                // replacing it.
                return ActiveTransaction == null ? new DataTransaction(this) : ActiveTransaction.BeginNestedTransaction();
            }

            private sealed class DataTransaction : Transaction
            {
                public DataTransaction(DataTransactionManager manager) : base(manager)
                {
                }

                public new DataTransactionManager Manager
                {
                    get { return (DataTransactionManager)base.Manager; }
                }

                /// <summary>
                /// Undo commands are disposed only after CommitTransaction returns; when the commit
                /// throws, they are kept.
                /// </summary>
                protected override void CommitCore()
                {
                    Manager.Owner.CommitTransaction(data.Modifications, GetAllLocks(), IsReentrant);
                    data.UndoCommands.Dispose();
                }
            }
        }

        /// <summary>
        /// Keeps, per lock key, the client's lock entry that stores the lock types handed out to
        /// callers, and sends the server only the changes that alter a key's overall lock type. Its
        /// own gate is held from the start of a lock change until the server result has been
        /// accepted or rolled back, so only one lock change is in progress at any time.
        /// </summary>
        private sealed class LockManager : IDisposable
        {
            private DataManager dataManager;
            /// <summary>
            /// Entries are stored under integer handles returned by Add and can also be found by
            /// lock key; lock sets refer to entries only by handle.
            /// </summary>
            private DictionaryTable<ClientLockEntry> lockEntries;
            private AutoResetEvent gate;

            internal LockManager(DataManager dataManager)
            {
                this.dataManager = dataManager;
                this.lockEntries = new DictionaryTable<ClientLockEntry>(KeyProvider.GetEqualityComparer<ClientLockEntry, LockKey>());
                this.gate = new AutoResetEvent(true);
            }

            /// <summary>
            /// Takes the gate and, for each requested key, records the lock on the client right
            /// away. It asks the server only for keys that have no entry, or that hold a read lock
            /// when a write lock is requested. When nothing has to be sent, the gate is opened at
            /// once; otherwise the server-call callback opens it.
            /// </summary>
            public LockSet PutLocks(LockRequest request)
            {
                EnterGate();
                var command = new ServerCommand.PutLocks();
                var entries = new SingleLock[request.Count];
                int n = 0;
                foreach (var lockInfo in request)
                {
                    var item = lockEntries.GetFirstItem(lockInfo.Key);
                    int handle = item.Key;
                    var entry = item.Value;
                    // For example, an entry that already has a write lock satisfies both a read
                    // and a write request without a server call.
                    if (entry == null || (lockInfo.Type == LockType.Write && entry.Type == LockType.Read))
                    {
                        // There isn't a lock held for the specified key, or
                        // there is read-only lock held for the specified key
                        // but locking for writing was requested. Add the lock
                        // request to be sent to the server
                        command.Add(lockInfo.Key, lockInfo.Type);
                    }
                    if (entry == null)
                    {
                        // There isn't a lock held for the specified key - create
                        // a new client lock entry for the request and put the handle
                        // to the collection of load lock entries
                        entry = new ClientLockEntry(lockInfo.Key, lockInfo.Type);
                        handle = lockEntries.Add(entry);
                    }
                    else
                        entry.AddLock(lockInfo.Type);
                    // One SingleLock per requested item, in request order, pointing at the entry's
                    // handle.
                    entries[n++] = new SingleLock(handle, lockInfo.Type);
                }
                if (command.items.Count == 0)
                    // The lock request has been fulfilled
                    ExitGate();
                else
                {
                    // Send the lock request to the server for locking the operation
                    var conflict = dataManager.ExecuteServerCommand(command,
                        () =>
                        {
                            // On a server error or a conflict result, every lock recorded above is
                            // taken back, and an entry left with no lock is removed. This undoes
                            // the whole request, not only the keys that were sent.
                            if (command.Response.Exception != null || command.Result != null)
                            {
                                foreach (var item in entries)
                                {
                                    var entry = lockEntries[item.Handle];
                                    entry.RemoveLock(item.Type);
                                    if (entry.Type == LockType.None)
                                        lockEntries.RemoveKey(item.Handle);
                                }
                            }
                            ExitGate();
                        });
                    // Reached only when there was no server error, because ExecuteServerCommand
                    // rethrows that error after running the callback.
                    if (conflict != null)
                        throw new LockException(conflict);
                }
                return new CoreLockSet(this, entries);
            }

            /// <summary>
            /// Takes the gate and removes each lock from its entry right away. The gate stays held
            /// until AcceptReleaseLocks or AbortReleaseLocks is called, so every call must be
            /// followed by exactly one of them.
            /// </summary>
            public ReleaseLockTransaction BeginReleaseLocks(IEnumerable<LockSet> lockSets)
            {
                EnterGate();
                var result = new ReleaseLockTransaction { LockSets = lockSets };
                var command = new ServerCommand.UpdateLocks();
                foreach (var set in lockSets)
                {
                    foreach (var single in (CoreLockSet)set)
                    {
                        var entry = GetEntry(single.Handle);
                        var oldType = entry.Type;
                        entry.RemoveLock(single.Type);
                        // Only keys whose overall lock type changes are reported to the server;
                        // dropping one of two read locks on a key sends nothing.
                        if (entry.Type != oldType)
                            command.Add(entry.Key, entry.Type);
                    }
                }
                if (command.Count != 0)
                {
                    // Entries are not removed yet, so lockEntries.Count still includes them. When
                    // the command's release count equals that count, one ReleaseAllLocks command
                    // is sent in place of the key list.
                    if (command.ReleaseCount == lockEntries.Count)
                        result.Command = new ServerCommand.ReleaseAllLocks();
                    else
                        result.Command = command;
                }
                return result;
            }

            /// <summary>
            /// Rolls back BeginReleaseLocks by adding every released lock type back to its entry,
            /// then opens the gate; the lock sets keep their handles.
            /// </summary>
            public void AbortReleaseLocks(ReleaseLockTransaction transaction)
            {
                foreach (var set in transaction.LockSets)
                {
                    foreach (var single in (CoreLockSet)set)
                    {
                        var entry = GetEntry(single.Handle);
                        entry.AddLock(single.Type);
                    }
                }
                ExitGate();
            }

            /// <summary>
            /// Removes the client entries that the server has now released: all of them for
            /// ReleaseAllLocks, otherwise those for the command's release keys. It then detaches
            /// the lock sets so their later Dispose does nothing, and opens the gate.
            /// </summary>
            public void AcceptReleaseLocks(ReleaseLockTransaction transaction)
            {
                if (transaction.Command != null)
                {
                    if (transaction.Command is ServerCommand.ReleaseAllLocks)
                        lockEntries.Clear();
                    else
                    {
                        foreach (var key in ((ServerCommand.UpdateLocks)transaction.Command).ReleaseKeys)
                            lockEntries.RemoveKey(lockEntries.GetFirstKey(key));
                    }
                }
                foreach (var set in transaction.LockSets)
                    ((CoreLockSet)set).Detach();
                ExitGate();
            }

            private void EnterGate()
            {
                gate.WaitOne();
            }

            private void ExitGate()
            {
                gate.Set();
            }

            internal bool IsDisposed
            {
                get { return dataManager == null; }
            }

            [Conditional("DEBUG")]
            private void AssertValid()
            {
            }

            /// <summary>
            /// Clears only the references; afterwards IsDisposed is true, so lock sets that are
            /// still alive detach without calling the server.
            /// </summary>
            void IDisposable.Dispose()
            {
                if (IsDisposed)
                    return;
                dataManager = null;
                lockEntries = null;
            }

            private ClientLockEntry GetEntry(int lockHandle)
            {
                return lockEntries[lockHandle];
            }

            private void RemoveEntry(int lockHandle)
            {
                lockEntries.RemoveKey(lockHandle);
            }

            /// <summary>
            /// Set of locks handed to one caller. Its handles are grouped into SingleLockRange
            /// blocks of 16, kept sorted by block index, so lookup and merge use binary search and
            /// an in-order walk.
            /// </summary>
            [DebuggerDisplay("Count = {Count}")]
            private class CoreLockSet : LockSet, IEnumerable<SingleLock>
            {
                private LockManager manager;
                private DequeBuffer<SingleLockRange> entries;

                public CoreLockSet(LockManager manager, SingleLock[] entries)
                {
                    this.manager = manager;
                    int len = entries != null ? entries.Length : 0;
                    this.entries = new DequeBuffer<SingleLockRange>(len);
                    if (len > 0)
                    {
                        foreach (var item in entries)
                        {
                            var range = new SingleLockRange(item.Handle, item.Type);
                            int index;
                            // Handles in the same block of 16 share one range; e.g. handles 33 and
                            // 37 both go into the range that starts at 32.
                            if (!FindRange(range, 0, out index))
                                this.entries.Insert(index, range);
                            else
                            {
                                range = this.entries[index];
                                range[item.Handle] = item.Type;
                                this.entries[index] = range;
                            }
                        }
                    }
                }

                public int Count
                {
                    get
                    {
                        int n = 0;
                        foreach (var range in entries)
                            n += range.Count;
                        return n;
                    }
                }

                public IEnumerator<SingleLock> GetEnumerator()
                {
                    foreach (var range in entries)
                        foreach (var item in range)
                            yield return item;
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }

                public override void Merge(LockSet other)
                {
                    Merge(Iterators.Single<LockSet>(other));
                }

                /// <summary>
                /// Moves the locks of each other set into this one and then detaches the other set.
                /// When both sets hold the same handle, the client entry loses one lock, so the
                /// handle is counted once in the merged set.
                /// </summary>
                public override void Merge(IEnumerable<LockSet> lockSets)
                {
                    foreach (CoreLockSet other in lockSets)
                    {
                        int startIndex = 0;
                        foreach (var otherRange in other.entries)
                        {
                            int index;
                            // Both range lists are sorted, so the search for the next range of the
                            // other set starts after the index found for its previous range.
                            if (!FindRange(otherRange, startIndex, out index))
                                entries.Insert(index, otherRange);
                            else
                            {
                                var range = entries[index];
                                var handle = range.StartHandle;
                                for (int i = 0; i < SingleLockRange.Length; i++)
                                {
                                    var otherType = otherRange[handle];
                                    if (otherType != LockType.None)
                                    {
                                        var type = range[handle];
                                        if (type == LockType.None)
                                            range[handle] = otherType;
                                        else
                                        {
                                            var entry = other.manager.GetEntry(handle);
                                            // This set already holds a write lock, which covers
                                            // the other lock, so the other set's lock on the entry
                                            // is dropped.
                                            if (type == LockType.Write)
                                                entry.RemoveLock(otherType);
                                            else
                                            {
                                                // This set holds a read lock: it drops its own read
                                                // lock from the entry and takes the other set's lock
                                                // type, so a write lock from the other set wins.
                                                entry.RemoveLock(type);
                                                range[handle] = otherType;
                                            }
                                        }
                                    }
                                    handle += 1;
                                }
                                entries[index] = range;
                            }
                            startIndex = index + 1;
                        }
                        other.Detach();
                    }
                }

                public override bool IsDisposed
                {
                    get { return manager == null; }
                }

                public override bool IsEmpty
                {
                    get { return entries.Count == 0; }
                }

                /// <summary>
                /// A lock set that is non-empty and still attached asks the server to release its
                /// locks; when the manager has been disposed or the set is empty, the set only
                /// detaches.
                /// </summary>
                public override void Dispose()
                {
                    if (IsDisposed)
                        return;
                    if (manager.IsDisposed || entries.Count == 0)
                        Detach();
                    else
                        manager.dataManager.ReleaseLocks(Iterators.Single<LockSet>(this));
                }

                /// <summary>
                /// Forgets the manager and the ranges without changing any lock entry; after this,
                /// IsDisposed is true and the set is empty.
                /// </summary>
                public void Detach()
                {
                    this.manager = null;
                    this.entries.Clear();
                    this.entries.TrimToSize();
                }

                [Conditional("DEBUG")]
                public static void VerifyLockSets(LockManager manager, IEnumerable<LockSet> lockSets)
                {
                    foreach (var lockSet in lockSets)
                    {
                    }
                }

                [Conditional("DEBUG")]
                private static void VerifyMerge<TLockSets>(LockSet target, TLockSets lockSets)
                    where TLockSets : IEnumerable<LockSet>
                {
                    using (var enumerator = lockSets.GetEnumerator())
                        while (enumerator.MoveNext())
                        {
                            var set = enumerator.Current;
                        }
                }

                [Conditional("DEBUG")]
                private static void VerifyManager(LockManager manager)
                {
                }

                [Conditional("DEBUG")]
                private static void VerifyLockSet(LockManager manager, LockSet lockSet)
                {
                    var set = (CoreLockSet)lockSet;
                }

                [Conditional("DEBUG")]
                private void AssertValid()
                {
                }

                /// <summary>
                /// Binary search by block index over entries from start onward. It returns true
                /// with the matching position, or false with the position where the range has to be
                /// inserted to keep the order.
                /// </summary>
                private bool FindRange(SingleLockRange range, int start, out int index)
                {
                    return global::VALNOTEC.Core.Collections.Algorithms.Core.BinarySearch(ref entries, start, entries.Count - start, range, SingleLockRange.KeyComparer, out index);
                }
            }

            /// <summary>
            /// One lock held by a lock set: the lock-entry handle and the lock type taken.
            /// </summary>
            private struct SingleLock : IKeyProvider<int>
            {
                private int handle;
                private LockType type;

                public SingleLock(int handle, LockType type)
                {
                    this.handle = handle;
                    this.type = type;
                }

                public int Handle
                {
                    get { return handle; }
                    set { handle = value; }
                }

                public LockType Type
                {
                    get { return type; }
                    set { type = value; }
                }

                public override string ToString()
                {
                    return string.Format("Handle: {0} Type: {1}", Handle, Type);
                }

                int IKeyProvider<int>.Key
                {
                    get { return Handle; }
                }

                public static IComparer<SingleLock> KeyComparer
                {
                    get { return KeyProvider.GetComparer<SingleLock, int>(); }
                }
            }

            /// <summary>
            /// Lock types for 16 consecutive handles, packed 2 bits per handle into one uint, where
            /// 0 means no lock.
            /// </summary>
            private struct SingleLockRange : IKeyProvider<int>, IEnumerable<SingleLock>
            {
                public const int Length = 16;
                private int startHandle;
                private uint locks;

                public SingleLockRange(int handle)
                {
                    // Aligns the start down to a multiple of Length and clears the sign bit; e.g.
                    // handle 37 gives start 32, so the block covers handles 32 to 47.
                    this.startHandle = handle & (int.MaxValue & ~(Length - 1));
                    this.locks = 0;
                }

                public SingleLockRange(int handle, LockType type) : this(handle)
                {
                    this[handle] = type;
                }

                public int Index
                {
                    // Block number that ranges are sorted by, e.g. start 32 gives index 2.
                    get { return startHandle >> 4; }
                }

                public int StartHandle
                {
                    get { return startHandle; }
                }

                public int EndHandle
                {
                    get { return startHandle + (Length - 1); }
                }

                /// <summary>
                /// Counts the 2-bit fields that are not zero and stops once no higher bits are set.
                /// </summary>
                public int Count
                {
                    get
                    {
                        int n = 0;
                        for (uint v = locks; v != 0; v >>= 2)
                            if ((v & 3) != 0)
                                n++;
                        return n;
                    }
                }

                public LockType this[int handle]
                {
                    get { return (LockType)GetLockType(GetLockOffset(handle)); }
                    set { SetLockType(GetLockOffset(handle), (byte)value); }
                }

                public SingleLock GetEntry(int index)
                {
                    int handle = startHandle + index;
                    return new SingleLock(handle, this[handle]);
                }

                public IEnumerator<SingleLock> GetEnumerator()
                {
                    int handle = startHandle;
                    // Walks the fields from the lowest bits up and stops after the highest
                    // non-zero one; the handle goes up by one per field, so skipped zero fields
                    // still advance it.
                    for (uint v = this.locks; v != 0; v >>= 2)
                    {
                        var type = v & 3;
                        if (type != 0)
                            yield return new SingleLock(handle, (LockType)type);
                        handle++;
                    }
                }

                System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
                {
                    return GetEnumerator();
                }

                public override string ToString()
                {
                    var builder = new StringBuilder("{");
                    int count = 0;
                    for (int i = 0; i < Length; i++)
                    {
                        SingleLock entry = GetEntry(i);
                        if (entry.Type != LockType.None)
                        {
                            if (++count > 1)
                                builder.Append(", ");
                            builder.Append("{");
                            builder.Append(entry.ToString());
                            builder.Append("}");
                        }
                    }
                    if (count == 0)
                        builder.Append("Empty");
                    builder.Append("}");
                    return builder.ToString();
                }

                /// <summary>
                /// Bit position of the handle's field, e.g. handle 37 in the range starting at 32
                /// gives (37 - 32) &lt;&lt; 1 = 10, so bits 10 and 11 are used.
                /// </summary>
                private int GetLockOffset(int handle)
                {
                    return (handle - StartHandle) << 1;
                }

                private uint GetLockType(int offset)
                {
                    return (this.locks >> offset) & 3;
                }

                private void SetLockType(int offset, uint value)
                {
                    // Clears the 2-bit field before setting the new value, so a write can replace
                    // a read without mixing the two.
                    this.locks &= ~((uint)3 << offset);
                    this.locks |= value << offset;
                }

                int IKeyProvider<int>.Key
                {
                    get { return Index; }
                }

                public static IComparer<SingleLockRange> KeyComparer
                {
                    get { return KeyProvider.GetComparer<SingleLockRange, int>(); }
                }
            }
        }
    }
}
