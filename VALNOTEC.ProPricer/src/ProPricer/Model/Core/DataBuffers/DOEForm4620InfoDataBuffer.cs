/*
 * Holds per-line-item form info for a business object: a reference to the resource field
 * definition that supplies the allowed values, plus a fixed array with one chosen standard value
 * per line item. The array is created in Initialize and given its own copy in InitializeClone.
 * UpdateContent and PushContent exchange content with DOEForm4620InfoData as index and value-id
 * pairs, resolving ids through the line item field's value list.
 */
using System;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  public sealed class DOEForm4620InfoDataBuffer : BODataBuffer
  {
    #region "Fields"
    
    ResourceFieldDefinition lineItemField;

    internal LineItemValueCollection LineItemValues;

    #endregion

    #region "Internal properties"

    internal ResourceFieldDefinition LineItemField
    {
      get { return lineItemField; }
      // Stored through SetReferenceField rather than by plain assignment, the same way the line
      // item slots are written.
      set { SetReferenceField(ref lineItemField, value); }
    }
    
    #endregion

    #region "Constructors"
    
    internal DOEForm4620InfoDataBuffer()
    {
    }
    
    #endregion

    #region "Overridden methods"
    
    internal override void Initialize(General.BusinessObject owner)
    {
      base.Initialize(owner);

      // The line item array does not exist until this runs, so the collection cannot be used
      // before Initialize.
      LineItemValues.Initialize(this);
    }
    
    protected override void InitializeClone()
    {
      base.InitializeClone();

      LineItemValues.InitializeClone(this);
    }
    
    #endregion

    #region "Value collection helper struct"
    
    /// <summary>
    /// Embedded in the buffer with a back reference to its owner, so value writes go through the
    /// owner's SetReferenceField.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Count = {Count}")]
    internal struct LineItemValueCollection
    {
      DOEForm4620InfoDataBuffer owner;

      ResourceFieldStandardValue[] values;

      #region "Internal properties"
      
      internal DOEForm4620InfoDataBuffer Owner
      {
        get { return owner; }
      }

      internal int Count
      {
        get { return values.Length; }
      }
      
      #endregion

      /// <exception cref="ArgumentOutOfRangeException"/>
      internal ResourceFieldStandardValue GetValue(int index)
      {
        return values[index];
      }

      /// <exception cref="ArgumentOutOfRangeException"/>
      internal bool SetValue(int index, ResourceFieldStandardValue value)
      {
        // Returns the owner's change result, so callers can tell whether the slot actually
        // changed.
        return owner.SetReferenceField(ref values[index], value);
      }

      internal bool Clear()
      {
        bool updated = false;

        // Every slot is set to null even after one reports a change; the results are OR-ed
        // together.
        for (int index = 0; index < values.Length; index++)
          updated |= SetValue(index, null);

        return updated;
      }

      internal void Initialize(DOEForm4620InfoDataBuffer owner)
      {
        this.owner = owner;

        // One slot per defined line item; the data objects' Index values address these slots.
        this.values = new ResourceFieldStandardValue[DOEForm4620LineItem.Items.Count];
      }

      internal void InitializeClone(DOEForm4620InfoDataBuffer newOwner)
      {
        this.owner = newOwner;

        // The clone gets its own copy of the array, so its slots can change without touching the
        // source's.
        this.values = CloneHelper.CloneArray(this.values);
      }

      internal void UpdateContent(DOEForm4620InfoData source)
      {
        Clear();

        // Returns right after clearing when the source has no items, so LineItemField is only read
        // when there is something to resolve.
        if (source.LineItems.Count == 0)
          return;

        ResourceFieldStandardValueList valueList = owner.LineItemField.ValueList;

        foreach (DOEForm4620InfoData.LineItem item in source.LineItems)
          SetValue(item.Index, valueList.Resolve(item.ValueId));
      }

      internal void PushContent(DOEForm4620InfoData target)
      {
        for (int index = 0; index < values.Length; index++)
        {
          ResourceFieldStandardValue item = values[index];

          // Empty slots are skipped, so the target receives only set items, each tagged with its
          // index.
          if (item != null)
            target.LineItems.Add(new DOEForm4620InfoData.LineItem() { Index = index, ValueId = item.Id });
        }
      }

      internal bool Equals(LineItemValueCollection other)
      {
        for (int index = 0; index < values.Length; index++)
        {
          // Walks this array's length and compares slot by slot with the != operator of
          // ResourceFieldStandardValue.
          if (values[index] != other.values[index])
            return false;
        }

        return true;
      }
    }
    
    #endregion
  }
}
