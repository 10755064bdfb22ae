/*
 * Root collection contract joining the component, parent-content, count and observable roles. A
 * covariant typed layer lists the items. Both flags on Items default to false, so callers must
 * pass true to change either behavior.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface ICoreCollection: ICoreComponent, IParentContent, ICountProvider, ICoreObservableCollection
    {
        new CoreCollection Component { get; }
    }

    public interface ICoreCollection<out TObject>: ICoreCollection
    {
        IEnumerable<TObject> Items(Boolean unrestricted = false, Boolean includeHidden = false);
    }
}
