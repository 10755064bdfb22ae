/*
 * Collection contract in two layers. The non-generic layer has editing, read-only and addable
 * checks, with Component narrowed to BusinessObjectCollection. The covariant generic layer adds
 * AddNew, whose edit client defaults to null.
 */
using System;

using VALNOTEC.ProPricer.Data;
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBusinessObjectCollection: ICoreCollection
    {
        new BusinessObjectCollection Component { get; }

        Boolean IsEditing();
        Boolean IsReadOnly();
        Boolean IsAddable();
    }

    public interface IBusinessObjectCollection<out TObject>: IBusinessObjectCollection, ICoreCollection<TObject>
        where TObject: class, ICoreEditableObject
    {
        TObject AddNew(IEditClient client = null);
    }
}
