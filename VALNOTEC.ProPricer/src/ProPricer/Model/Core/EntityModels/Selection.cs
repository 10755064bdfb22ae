/*
 * Specializes the generic Selection base by fixing its record type to SelectionData and its buffer
 * type to SelectionDataBuffer.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.EntityModels
{
  /// <summary>
  /// Parent types must be reference types that implement both ICoreObject and IIdProvider.
  /// </summary>
  public abstract class Selection<TParent, TCollection, TObject>
    : Selection<TParent, TCollection, TObject, SelectionData, SelectionDataBuffer>
    where TParent : class, ICoreObject, IIdProvider
    where TCollection: Selection<TParent, TCollection, TObject, SelectionData, SelectionDataBuffer>.BMCollection
    where TObject: Selection<TParent, TCollection, TObject, SelectionData, SelectionDataBuffer>.BMObject
  {
  }
}
