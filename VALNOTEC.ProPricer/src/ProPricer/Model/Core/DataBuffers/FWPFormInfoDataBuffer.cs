/*
 * Abstract base buffer for form info that pairs a resource field definition, whose value list
 * supplies the allowed values, with one stored standard value per form line item. The nested
 * collection is sized from FWPFormLineItem.Items in Initialize and given its own array copy in
 * InitializeClone. UpdateContent and PushContent move content to and from FWPFormInfoData as index
 * and value-id pairs.
 */
using System;
using System.Diagnostics;

using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
  public abstract class FWPFormInfoDataBuffer : BODataBuffer
  {
    #region "Fields"
    
    ResourceFieldDefinition lineItemField;

    internal LineItemValueCollection LineItemValues;

    #endregion

    #region "Internal properties"

    internal FWPFormInfo Owner
    {
      // Casts the base owner, so the owning business object must be an FWPFormInfo.
      get { return (FWPFormInfo)base.Owner; }
    }
    
    internal ResourceFieldDefinition LineItemField
    {
      get { return lineItemField; }
      set { SetReferenceField(ref lineItemField, value); }
    }
    
    #endregion

    #region "Constructors"
    
    /// <summary>
    /// Because the constructor is private protected, only derived classes in this assembly can
    /// construct the buffer.
    /// </summary>
    private protected FWPFormInfoDataBuffer()
    {
    }
    
    #endregion

    #region "Overridden methods"
    
    internal override void Initialize(BusinessObject owner)
    {
      base.Initialize(owner);

      // Runs after base initialization and creates the slot array; before this call the collection
      // has no array.
      LineItemValues.Initialize(this);
    }
    
    protected override void InitializeClone()
    {
      base.InitializeClone();

      // Rebinds the collection to the clone and copies its array, so the clone and the source keep
      // separate slots.
      LineItemValues.InitializeClone(this);
    }
    
    #endregion

    #region "Value collection helper struct"
    
    [DebuggerDisplay("Count = {Count}")]
    internal struct LineItemValueCollection
    {
      FWPFormInfoDataBuffer owner;

      ResourceFieldStandardValue[] values;

      #region "Internal properties"
      
      internal FWPFormInfoDataBuffer Owner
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
        // Writes through the owner so slots are set the same way as LineItemField; the returned
        // flag reports whether anything changed.
        return owner.SetReferenceField(ref values[index], value);
      }

      internal bool Clear()
      {
        bool updated = false;

        // Does not stop at the first change: each slot is set to null, and any change makes the
        // result true.
        for (int index = 0; index < values.Length; index++)
          updated |= SetValue(index, null);

        return updated;
      }

      internal void Initialize(FWPFormInfoDataBuffer owner)
      {
        this.owner = owner;

        this.values = new ResourceFieldStandardValue[FWPFormLineItem.Items.Count];
      }

      internal void InitializeClone(FWPFormInfoDataBuffer newOwner)
      {
        this.owner = newOwner;

        this.values = CloneHelper.CloneArray(this.values);
      }

      internal void UpdateContent(FWPFormInfoData source)
      {
        // Existing values are cleared first, so any slot the source does not mention ends up null.
        Clear();

        if (source.LineItems.Count == 0)
          return;

        // Each ValueId is resolved to a standard value through this list and stored at the item's
        // Index.
        ResourceFieldStandardValueList valueList = owner.LineItemField.ValueList;

        foreach (FWPFormInfoData.LineItem item in source.LineItems)
          SetValue(item.Index, valueList.Resolve(item.ValueId));
      }

      internal void PushContent(FWPFormInfoData target)
      {
        for (int index = 0; index < values.Length; index++)
        {
          ResourceFieldStandardValue item = values[index];

          // Null slots are skipped, so the number of items added equals the number of set slots.
          if (item != null)
            target.LineItems.Add(new FWPFormInfoData.LineItem() { Index = index, ValueId = item.Id });
        }
      }

      internal bool Equals(LineItemValueCollection other)
      {
        for (int index = 0; index < values.Length; index++)
        {
          // Loops over this array's length and indexes the other collection's array with the same
          // index.
          if (values[index] != other.values[index])
            return false;
        }

        return true;
      }
    }
    
    #endregion
  }
}
