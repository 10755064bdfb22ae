/*
 * Queues loaders and runs them in the order they were added: Execute drains the queue and runs
 * each loader once, while Dispose disposes any loaders still queued and then closes the open
 * scope. Open passes components to that scope.
 */
using System;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class BOLoadContext :
    IDisposable
  {
    DequeBuffer<BOLoader>     loaderQueue;
    OpenScope                 openScope;

    public BOLoadContext()
    {
      loaderQueue = new DequeBuffer<BOLoader>(16);
      openScope = default;
    }

    public void Add(BOLoader loader)
    {
      // Null loaders are ignored, so callers can pass the result of a factory that found nothing
      // to load.
      if (loader != null)
        loaderQueue.Add(loader);
    }

    public T Open<T>(T component) where T: class, ICoreComponent
    {
      return openScope.Open(component);
    }

    public void Execute()
    {
      // Each loader is removed before it runs, so a loader that throws is not run again by a later
      // Execute or disposed by Dispose.
      while (loaderQueue.Count != 0)
        loaderQueue.RemoveFromFront().Execute();
    }

    public void Dispose()
    {
      while (loaderQueue.Count != 0)
        loaderQueue.RemoveFromFront().Dispose();
      openScope.Close();
    }
  }
}
