/*
 * Covariant business object collection that adds bulk deletion, either of all items or of those a
 * predicate accepts, each with or without an IEditClient. Because TObject is out, a collection of
 * a derived entity type can be used as one of its base type.
 */
using System;

using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;

using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Security;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBusinessEntityCollection<out TObject>: IBusinessObjectCollection<TObject>
        where TObject: class, ICoreEditableObject
    {
        void DeleteAll();
        void DeleteAll(IEditClient client);
        void Delete(Func<TObject, Boolean> itemFilter);
        void Delete(IEditClient client, Func<TObject, Boolean> itemFilter);
    }
}
