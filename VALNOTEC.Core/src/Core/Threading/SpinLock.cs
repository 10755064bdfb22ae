/*
 * Provides a spin gate, a reader-writer lock built on it, and disposable scope structs for using
 * blocks. LocalSpinLockGate is a single int flag taken with compare-exchange.
 * LocalReaderWriterLock guards its counters with that gate and parks blocked threads on lazily
 * created events: a manual-reset one for readers and an auto-reset one for writers. The Shared
 * classes wrap the structs in reference types so many callers reach one instance.
 * SharedReaderWriterLock.SetLock moves a held lock between none, reader and writer.
 */
using System;
using System.Threading;

namespace VALNOTEC.Core.Threading
{
  /// <summary>
  /// Enters the gate on construction and exits it on Dispose. The null check makes a second
  /// Dispose, or disposing a default instance, do nothing.
  /// </summary>
  public struct SpinLockScope
    : IDisposable
  {
    public SpinLockScope(SharedSpinLockGate sharedGate)
    {
      sharedGate.Enter();
      this.sharedGate = sharedGate;
    }

    public void Dispose()
    {
      if (sharedGate != null)
      {
        sharedGate.Exit();
        sharedGate = null;
      }
    }

    private SharedSpinLockGate sharedGate;
  }

  /// <summary>
  /// Takes the requested lock in the constructor; with None nothing is acquired and Dispose
  /// releases nothing. A timeout of -1 waits without limit.
  /// </summary>
  public struct ReaderWriterLockScope
    : IDisposable
  {
    public ReaderWriterLockScope(ReaderWriterLockType lockType, SharedReaderWriterLock sharedLock)
      : this(lockType, sharedLock, -1)
    {
    }

    public ReaderWriterLockScope(ReaderWriterLockType lockType, SharedReaderWriterLock sharedLock, int millisecondsTimeout)
    {
      if (lockType == ReaderWriterLockType.Reader)
      {
        sharedLock.AcquireReaderLock(millisecondsTimeout);
      }
      else if (lockType == ReaderWriterLockType.Writer)
      {
        sharedLock.AcquireWriterLock(millisecondsTimeout);
      }

      this.sharedLock = sharedLock;
      this.lockType = lockType;
    }

    /// <summary>
    /// Resetting lockType to None makes a repeated Dispose release nothing.
    /// </summary>
    public void Dispose()
    {
      if (lockType == ReaderWriterLockType.Reader)
      {
        sharedLock.ReleaseReaderLock();
      }
      else if (lockType == ReaderWriterLockType.Writer)
      {
        sharedLock.ReleaseWriterLock();
      }

      sharedLock = null;
      lockType = ReaderWriterLockType.None;
    }

    private SharedReaderWriterLock sharedLock;
    private ReaderWriterLockType lockType;
  }

  /// <summary>
  /// Wraps a ReaderWriterLockScope fixed to Reader; WriterLockScope below does the same for Writer.
  /// </summary>
  public struct ReaderLockScope
    : IDisposable
  {
    public ReaderLockScope(SharedReaderWriterLock sharedLock)
      : this(sharedLock, -1)
    {
      // Empty
    }

    public ReaderLockScope(SharedReaderWriterLock sharedLock, int millisecondsTimeout)
    {
      lockScope = new ReaderWriterLockScope(ReaderWriterLockType.Reader, sharedLock, millisecondsTimeout);
    }

    public void Dispose()
    {
      lockScope.Dispose();
    }

    ReaderWriterLockScope lockScope;
  }

  public struct WriterLockScope
    : IDisposable
  {
    public WriterLockScope(SharedReaderWriterLock sharedLock)
      : this(sharedLock, -1)
    {
      // Empty
    }

    public WriterLockScope(SharedReaderWriterLock sharedLock, int millisecondsTimeout)
    {
      this = default(WriterLockScope);
      lockScope = new ReaderWriterLockScope(ReaderWriterLockType.Writer, sharedLock, millisecondsTimeout);
    }

    public void Dispose()
    {
      lockScope.Dispose();
    }

    ReaderWriterLockScope lockScope;
  }

  /// <summary>
  /// owners counts readers, is -1 while a writer holds the lock, and is 0 when the lock is free.
  /// Being a struct, it must be kept in a field and used in place, since a copy carries its own
  /// counters and gate.
  /// </summary>
  public struct LocalReaderWriterLock
  {
    public void AcquireReaderLock(int millisecondsTimeout = -1)
    {
      ReaderWriterLockType dummy = ReaderWriterLockType.None;
      AcquireReaderLock(ref dummy, millisecondsTimeout);
    }

    /// <summary>
    /// A reader waits if a writer holds the lock or any writer is queued, so new readers do not
    /// overtake waiting writers. The wait returns with the gate held again, after which the reader
    /// counts itself in.
    /// </summary>
    public void AcquireReaderLock(ref ReaderWriterLockType acquiredLockType, int millisecondsTimeout = -1)
    {
      exclusiveAccessGate.Enter();

      if (owners == -1 || numWriteWaiters != 0)
      {
        RegisterAndWaitOnEvent(ref readEvent, EventResetMode.ManualReset, ref numReadWaiters, millisecondsTimeout);
      }

      owners++;
      acquiredLockType = ReaderWriterLockType.Reader;

      exclusiveAccessGate.Exit();
    }

    public void AcquireWriterLock(int millisecondsTimeout = -1)
    {
      ReaderWriterLockType dummy = ReaderWriterLockType.None;
      AcquireWriterLock(ref dummy, millisecondsTimeout);
    }

    /// <summary>
    /// A writer waits unless the lock is free and nobody, reader or writer, is queued; it then
    /// marks owners as -1.
    /// </summary>
    public void AcquireWriterLock(ref ReaderWriterLockType acquiredLockType, int millisecondsTimeout = -1)
    {
      exclusiveAccessGate.Enter();

      if (owners != 0 || numReadWaiters != 0 || numWriteWaiters != 0)
      {
        WaitForWriteLock(millisecondsTimeout);
      }

      owners = -1;
      acquiredLockType = ReaderWriterLockType.Writer;

      exclusiveAccessGate.Exit();
    }

    //! Sets the lock from a read lock to write lock. Note that this could end up waiting to reacquire a new writer lock.
    public void UpgradeLock(int millisecondsTimeout = -1)
    {
      ReaderWriterLockType dummy = ReaderWriterLockType.Reader;
      UpgradeLock(ref dummy, millisecondsTimeout);
    }

    /// <summary>
    /// Drops the caller's own read hold first. If other readers remain, it queues as a writer. If
    /// it was the last reader but writers are queued, it signals the auto-reset writer event and
    /// waits on it alongside them. Only when it was the sole reader with no writers waiting does it
    /// take the write lock at once.
    /// </summary>
    public void UpgradeLock(ref ReaderWriterLockType acquiredLockType, int millisecondsTimeout = -1)
    {
      exclusiveAccessGate.Enter();

      try
      {
        if (--owners != 0)
        {
          WaitForWriteLock(millisecondsTimeout);
        }
        else if (numWriteWaiters != 0)
        {
          // Counts itself as a waiter before waiting, so the decrement in WaitOnEvent leaves the
          // count balanced.
          numWriteWaiters++;
          writeEvent.Set();
          WaitOnEvent(writeEvent, ref numWriteWaiters, millisecondsTimeout);
        }
      }
      catch
      {
        // On timeout the caller gets its read hold back before the exception propagates.
        AcquireReaderLock(ref acquiredLockType);
        throw;
      }

      owners = -1;
      acquiredLockType = ReaderWriterLockType.Writer;

      exclusiveAccessGate.Exit();
    }

    //! Sets the lock from a write lock to a read lock, without reacquiring a new reader lock.
    public void DowngradeLock()
    {
      ReaderWriterLockType dummy = ReaderWriterLockType.Writer;
      DowngradeLock(ref dummy);
    }

    /// <summary>
    /// Assumes the caller holds the write lock; owners becomes exactly one reader. Readers are
    /// released only when no writer is queued, matching the writer preference in AcquireReaderLock.
    /// </summary>
    public void DowngradeLock(ref ReaderWriterLockType acquiredLockType)
    {
      exclusiveAccessGate.Enter();
      owners = 1;
      acquiredLockType = ReaderWriterLockType.Reader;

      // Release potential read waiters
      if (numReadWaiters != 0 && numWriteWaiters == 0)
      {
        readEvent.Set();
      }

      exclusiveAccessGate.Exit();
    }

    public void ReleaseReaderLock()
    {
      ReaderWriterLockType dummy = ReaderWriterLockType.Reader;
      ReleaseReaderLock(ref dummy);
    }

    /// <summary>
    /// Removes one reader; the wake-up step lets a queued writer in only once the count reaches
    /// zero.
    /// </summary>
    public void ReleaseReaderLock(ref ReaderWriterLockType acquiredLockType)
    {
      exclusiveAccessGate.Enter();

      --owners;
      acquiredLockType = ReaderWriterLockType.None;

      ExitAndWakeUpAppropriateWaiters();
    }

    public void ReleaseWriterLock()
    {
      ReaderWriterLockType dummy = ReaderWriterLockType.Writer;
      ReleaseWriterLock(ref dummy);
    }

    public void ReleaseWriterLock(ref ReaderWriterLockType acquiredLockType)
    {
      exclusiveAccessGate.Enter();

      owners = 0;
      acquiredLockType = ReaderWriterLockType.None;

      ExitAndWakeUpAppropriateWaiters();
    }

    /// <summary>
    /// Releases whatever hold the caller has: a positive owners is a reader count and drops by one,
    /// while -1 (writer) or 0 becomes 0.
    /// </summary>
    public void ReleaseLock()
    {
      exclusiveAccessGate.Enter();

      if (owners > 0)
      {
        --owners;
      }
      else
      {
        owners = 0;
      }

      ExitAndWakeUpAppropriateWaiters();
    }

    public void ReleaseLock(ref ReaderWriterLockType acquiredLockType)
    {
      exclusiveAccessGate.Enter();

      if (owners > 0)
      {
        --owners;
      }
      else
      {
        owners = 0;
      }
      acquiredLockType = ReaderWriterLockType.None;

      ExitAndWakeUpAppropriateWaiters();
    }

    /// <summary>
    /// All writers share one auto-reset event, so each Set lets through a single writer.
    /// </summary>
    private void WaitForWriteLock(int millisecondsTimeout)
    {
      RegisterAndWaitOnEvent(ref writeEvent, EventResetMode.AutoReset, ref numWriteWaiters, millisecondsTimeout);
    }

    /// <summary>
    /// Re-enters the gate and leaves it held, so after a successful wait the caller continues
    /// inside the gate.
    /// </summary>
    private void UnregisterWaiter(ref uint numWaiters)
    {
      exclusiveAccessGate.Enter();
      numWaiters--;
    }

    /// <summary>
    /// Called with the gate held. Creates the event on first use. If the event exists and nobody is
    /// waiting on it, the event is reset, so a Set left from an earlier wake does not let this
    /// thread straight through. For example, readEvent stays signalled after a manual-reset wake
    /// until the next blocking reader resets it.
    /// </summary>
    private void RegisterAndWaitOnEvent(ref EventWaitHandle waitEvent, EventResetMode mode, ref uint numWaiters, int millisecondsTimeout)
    {
      if (waitEvent == null)
      {
        waitEvent = new EventWaitHandle(false, mode);
      }
      else if (numWaiters == 0)
      {
        waitEvent.Reset();
      }

      numWaiters++;

      WaitOnEvent(waitEvent, ref numWaiters, millisecondsTimeout);
    }

    /// <summary>
    /// Leaves the gate while blocking so other threads can update the lock. On a timeout or any
    /// failure it unregisters, exits the gate and rethrows, so the caller ends outside the gate; on
    /// success it returns inside it.
    /// </summary>
    private void WaitOnEvent(EventWaitHandle waitEvent, ref uint numWaiters, int millisecondsTimeout)
    {
      exclusiveAccessGate.Exit();

      try
      {
        // WaitOne returns false when the timeout elapses; -1 never times out.
        if (!waitEvent.WaitOne(millisecondsTimeout, false))
        {
          throw new ApplicationException("LightReaderWriterLock timeout expired");
        }
      }
      catch
      {
        UnregisterWaiter(ref numWaiters);
        exclusiveAccessGate.Exit();
        throw;
      }

      UnregisterWaiter(ref numWaiters);
    }

    /// <summary>
    /// Called with the gate held, and it always exits it. Queued writers come first: they are woken
    /// only once owners is 0, and while any writer waits, readers are not woken even if that writer
    /// cannot go yet. With no writers queued, the manual-reset read event releases every waiting
    /// reader.
    /// </summary>
    private void ExitAndWakeUpAppropriateWaiters()
    {
      if (numWriteWaiters != 0)
      {
        if (owners == 0)
        {
          writeEvent.Set();
        }
      }
      else if (numReadWaiters != 0)
      {
        readEvent.Set();
      }

      exclusiveAccessGate.Exit();
    }

    /// <summary>
    /// Guards the counters below; it is held only while they are updated, never across a blocking
    /// wait.
    /// </summary>
    private LocalSpinLockGate exclusiveAccessGate;
    private int owners;
    /// <summary>
    /// Threads registered on each event, counted up before waiting and down after the wait ends.
    /// </summary>
    private uint numWriteWaiters;
    private uint numReadWaiters;
    private EventWaitHandle writeEvent;
    private EventWaitHandle readEvent;
  }

  /// <summary>
  /// Keeps the mutable struct in one heap object that callers share by reference.
  /// </summary>
  public sealed class SharedReaderWriterLock
  {
    public void AcquireReaderLock(int millisecondsTimeout = -1)
    {
      localLock.AcquireReaderLock(millisecondsTimeout);
    }

    public void AcquireReaderLock(ref ReaderWriterLockType acquiredLockType, int millisecondsTimeout = -1)
    {
      localLock.AcquireReaderLock(ref acquiredLockType, millisecondsTimeout);
    }

    public void AcquireWriterLock(int millisecondsTimeout = -1)
    {
      localLock.AcquireWriterLock(millisecondsTimeout);
    }

    public void AcquireWriterLock(ref ReaderWriterLockType acquiredLockType, int millisecondsTimeout = -1)
    {
      localLock.AcquireWriterLock(ref acquiredLockType, millisecondsTimeout);
    }

    //! Sets the lock from a read lock to write lock. Note that this could end up waiting to reacquire a new writer lock.
    public void UpgradeLock(int milisecondsTimeout = -1)
    {
      localLock.UpgradeLock(milisecondsTimeout);
    }

    public void UpgradeLock(ref ReaderWriterLockType acquiredLockType, int milisecondsTimeout = -1)
    {
      localLock.UpgradeLock(ref acquiredLockType, milisecondsTimeout);
    }

    //! Sets the lock from a write lock to a read lock, without reacquiring a new reader lock.
    public void DowngradeLock()
    {
      localLock.DowngradeLock();
    }

    public void DowngradeLock(ref ReaderWriterLockType acquiredLockType)
    {
      localLock.DowngradeLock(ref acquiredLockType);
    }

    public void ReleaseReaderLock()
    {
      localLock.ReleaseReaderLock();
    }

    public void ReleaseReaderLock(ref ReaderWriterLockType acquiredLockType)
    {
      localLock.ReleaseReaderLock(ref acquiredLockType);
    }

    public void ReleaseWriterLock()
    {
      localLock.ReleaseWriterLock();
    }

    public void ReleaseWriterLock(ref ReaderWriterLockType acquiredLockType)
    {
      localLock.ReleaseWriterLock(ref acquiredLockType);
    }

    public void ReleaseLock()
    {
      localLock.ReleaseLock();
    }

    public void ReleaseLock(ref ReaderWriterLockType acquiredLockType)
    {
      localLock.ReleaseLock(ref acquiredLockType);
    }

    /// <summary>
    /// Moves from acquiredLockType to desiredLockType and returns whether anything changed. None to
    /// Reader or Writer acquires, a held lock going to Reader downgrades, a held lock going to
    /// Writer upgrades, and any other desired value releases. acquiredLockType must match the
    /// caller's real hold; for example, Reader wanting Writer calls UpgradeLock, which may block.
    /// </summary>
    public bool SetLock(ref ReaderWriterLockType acquiredLockType, ReaderWriterLockType desiredLockType)
    {
      if (acquiredLockType == desiredLockType)
      {
        return false;
      }

      if (desiredLockType == ReaderWriterLockType.Reader)
      {
        if (acquiredLockType == ReaderWriterLockType.None)
        {
          localLock.AcquireReaderLock(ref acquiredLockType);
        }
        else
        {
          localLock.DowngradeLock(ref acquiredLockType);
        }
      }
      else if (desiredLockType == ReaderWriterLockType.Writer)
      {
        if (acquiredLockType == ReaderWriterLockType.None)
        {
          localLock.AcquireWriterLock(ref acquiredLockType);
        }
        else
        {
          localLock.UpgradeLock(ref acquiredLockType);
        }
      }
      else
      {
        localLock.ReleaseLock(ref acquiredLockType);
      }

      return true;
    }

    private LocalReaderWriterLock localLock;
  }

  /// <summary>
  /// Not reentrant: a thread that enters twice without calling Exit spins forever.
  /// </summary>
  public struct LocalSpinLockGate
  {
    public void Enter()
    {
      // Fast path: one compare-exchange from 0 to 1 takes the gate without spinning.
      if (Interlocked.CompareExchange(ref lockHeld, 1, 0) != 0)
      {
        EnterSpin();
      }
    }

    private void EnterSpin()
    {
      int spinCount = 0;
      while (true)
      {
        // Reads the volatile flag before the compare-exchange, so waiting threads only attempt the
        // interlocked write once the gate looks free.
        if (lockHeld == 0)
        {
          if (Interlocked.CompareExchange(ref lockHeld, 1, 0) == 0)
          {
            return;
          }
        }

        // Backs off in stages. On multi-core machines it runs 20 rounds of SpinWait(100), then
        // yields with Sleep(0) until round 24, then sleeps 1 ms per round. On one processor
        // spinning is skipped, so it yields from round 0 through 24.
        if (spinCount < 20 && Environment.ProcessorCount > 1)
        {
          Thread.SpinWait(100);
        }
        else if (spinCount < 25)
        {
          Thread.Sleep(0);
        }
        else
        {
          Thread.Sleep(1);
        }

        spinCount++;
      }
    }

    /// <summary>
    /// Release is a plain volatile write of 0; it does not check that the caller holds the gate.
    /// </summary>
    public void Exit()
    {
      lockHeld = 0;
    }

    public bool IsLocked
    {
      get
      {
        return lockHeld != 0;
      }
    }

    private volatile int lockHeld;
  }

  /// <summary>
  /// Heap wrapper so SpinLockScope and other holders share a single gate.
  /// </summary>
  public sealed class SharedSpinLockGate
  {
    public void Enter()
    {
      localGate.Enter();
    }

    public void Exit()
    {
      localGate.Exit();
    }

    public bool IsLocked
    {
      get
      {
        return localGate.IsLocked;
      }
    }

    private LocalSpinLockGate localGate;
  }
}
