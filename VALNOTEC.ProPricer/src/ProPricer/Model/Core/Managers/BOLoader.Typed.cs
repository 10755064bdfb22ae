/*
 * Base for loaders of one business entity type: registers the loader with its manager on
 * activation and takes it off again on disposal, at most once. Subclasses supply TryLoad, which
 * loads a single entity by id.
 */
using VALNOTEC.ProPricer.Model.General;
  using BusinessEntity = VALNOTEC.ProPricer.Model.General.BusinessEntity;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal abstract class BOLoader<TObject>:
    BOLoader
    where TObject: BusinessEntity
  {
    public IBOLoadManager<TObject> Manager {get; private set;}
    public bool  Active  {get; private set;}

    internal BOLoader(IBOLoadManager<TObject> manager) 
    {
      Manager = manager;
    }

    /// <summary>
    /// Active is set only after the manager accepts the loader, so if Manager.Activate throws,
    /// Deactivate will not call the manager later.
    /// </summary>
    protected void Activate()
    {
      Manager.Activate(this);
      Active = true;
    }

    protected void Deactivate()
    {
      // The flag makes repeated calls, such as Deactivate followed by Dispose, harmless.
      if (Active)
      {
        Active = false;
        Manager.Deactivate(this);
      }
    }

    protected override void DisposeCore()
    {
      Deactivate();
      base.DisposeCore();
    }

    public abstract TObject TryLoad(EntityId id);
  }
}
