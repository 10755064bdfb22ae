/*
 * Loads business entities from a container of data records, either all at once or one at a time by
 * id, and makes sure no record is loaded twice. Records are read in order until the first lookup
 * by id. That lookup builds an index over the records not yet loaded and switches the loader to
 * index mode for good. Each record taken is cleared from the container and counted off, and
 * loading stops when the count reaches zero.
 */
using System.Collections.Generic;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
using BusinessEntity = VALNOTEC.ProPricer.Model.General.BusinessEntity;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class BOLoader<TObject,TDataRecord>:
    BOLoader<TObject>
    where TObject: BusinessEntity
    where TDataRecord: IDataUnit, IIdProvider
  {
    IBOLoadTarget<TObject, TDataRecord>       target;
    DataContainer<TDataRecord>                dataSet;
    /// <summary>
    /// Index of the next record to read in order, or -1 once indexById has been built.
    /// </summary>
    int                                       nextRecord;
    int                                       remainingRecords;
    /// <summary>
    /// Holds only after the first TryLoad call; until then it is not built.
    /// </summary>
    KeyedSetBuffer<EntityId, int>               indexById;

    internal BOLoader
      (IBOLoadManager<TObject> manager, IBOLoadTarget<TObject,TDataRecord> target, DataContainer<TDataRecord> dataSet) :
      base(manager)
    {
      this.target = target;
      this.dataSet = dataSet;
      nextRecord = 0;
      // Activate comes last, so the manager only sees a loader whose state is fully set up.
      remainingRecords = dataSet.Items.Count;
      Activate();
    }

    protected sealed override void ExecuteCore()
    {
      while (GetNextRecord(out var record))
        target.LoadItem(record);
    }

    public sealed override TObject TryLoad(EntityId id)
    {
      if (GetRecord(id, out var record))
        return target.LoadItem(record);
      else
        return null;
    }

    /// <summary>
    /// In index mode, records are taken from the front of the index rather than by position, so
    /// records already pulled by TryLoad are skipped. Example: with 5 records, 2 read in order and
    /// then one found by id, the 2 records left come from the index.
    /// </summary>
    private bool GetNextRecord(out TDataRecord value)
    {
      if (remainingRecords != 0)
      {
        int index;
        if (nextRecord < 0)
          index = indexById.RemoveAt(0);
        else
          index = nextRecord++;
        PullRecord(index, out value);
        return true;
      }
      else
      {
        value = default;
        return false;
      }
    }

    private bool GetRecord(EntityId id, out TDataRecord value)
    {
      if (remainingRecords != 0)
      {
        if (nextRecord >= 0)
        {
          // The index is built from the current position for remainingRecords entries, so records
          // already loaded in order are not in it.
          indexById = dataSet.Items.CreateIndex(nextRecord, remainingRecords, IdProvider.GetExtractor<EntityId, TDataRecord>());
          nextRecord = -1;
        }
        // Remove takes the id out of the index, so a second TryLoad for the same id returns null.
        if (indexById.Remove(id, out var index))
        {
          PullRecord(index, out value);
          return true;
        }
      }
      value = default;
      return false;
    }

    private void PullRecord(int index, out TDataRecord value)
    {
      value = dataSet[index];
      // Clearing the slot lets the container drop its reference to the record once it has been
      // handed to the target.
      dataSet.Items[index] = default;
      remainingRecords--;
    }
  }
}
