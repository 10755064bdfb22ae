/*
 * Describes which resource an assignment uses and its related ids, and serializes them selectively
 * by CoreDataFlags. The Master bit covers ResourceId, written first, plus the six ids and the rate
 * modifier written last. The ResourceFields and PrpResourceFields bits each add one container
 * between those. ResourceAssignmentInfoData wraps the identity and appends Fee under the same
 * Master bit, and the nested descriptors accept members that are marked DataColumn(false).
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.Core.IO;
using VALNOTEC.ProPricer.General;
using System.Data;
using System;
using System.Reflection;

namespace VALNOTEC.ProPricer.Data.Core
{
  [System.Serializable,
    DataContainer]
  internal struct ResourceAssignmentIdentityData
  {
    #region IWriteContent<ResourceAssignmentIdentityData> Members
    internal void WriteContent(DataUnitWriter writer)
    {
      WriteContent(writer, CoreDataFlags.All);
    }
    /// <summary>
    /// Writer and reader must get the same flags, since nothing in the stream marks which groups
    /// are present: with only ResourceFields set, just that container is written, and reading with
    /// Master set would take it as ResourceId.
    /// </summary>
    internal void WriteContent(DataUnitWriter writer, CoreDataFlags dataFlags)
    {
      if ((dataFlags & CoreDataFlags.Master) != 0)
        writer.Write(ResourceId);     
      if ((dataFlags & CoreDataFlags.ResourceFields) != 0)
        writer.Write(ResourceFields);
      if ((dataFlags & CoreDataFlags.PrpResourceFields) != 0)
        writer.Write(Fields);
      if ((dataFlags & CoreDataFlags.Master) != 0)
      {
        writer.Write(LaborCategoryId);
        writer.Write(BurdenPoolId);
        writer.Write(RateBandId);
        writer.Write(CurrencyId);
        writer.Write(CalendarId);
        writer.Write(WorkScheduleId);
        writer.Write(RateModifier);
      }
    }
    internal void ReadContent(DataUnitReader reader)
    {
      ReadContent(reader, CoreDataFlags.All);
    }
    internal void ReadContent(DataUnitReader reader, CoreDataFlags dataFlags)
    {
      // Mirrors WriteContent step for step; members in groups that dataFlags leaves out keep their
      // previous values.
      if ((dataFlags & CoreDataFlags.Master) != 0)
        reader.Read(out ResourceId);     
      if ((dataFlags & CoreDataFlags.ResourceFields) != 0)
        reader.Read(out ResourceFields);
      if ((dataFlags & CoreDataFlags.PrpResourceFields) != 0)
        reader.Read(out Fields);
      if ((dataFlags & CoreDataFlags.Master) != 0)
      {
        reader.Read(out LaborCategoryId);
        reader.Read(out BurdenPoolId);
        reader.Read(out RateBandId);
        reader.Read(out CurrencyId);
        reader.Read(out CalendarId);
        reader.Read(out WorkScheduleId);
        reader.Read(out RateModifier);
      }
    }
    #endregion
    #region Fields
    internal EntityId? ResourceId;
    [DataColumn(false)]
    internal EntityId? LaborCategoryId;
    internal ResourceFieldDataContainer ResourceFields;
    internal PrpResourceFieldDataContainer Fields;
    internal EntityId? BurdenPoolId;
    internal EntityId? RateBandId;
    internal EntityId? CurrencyId;
    internal EntityId? CalendarId;
    [DataColumn(false)]
    internal EntityId? WorkScheduleId;  
    [DataColumn(false)]
    internal short? RateModifier;
    #endregion
    #region IncludeWorksheduleFieldsDescriptor
    /// <summary>
    /// Accepts WorkScheduleId and RateModifier as well as whatever the base DataDescriptor accepts;
    /// both are marked DataColumn(false) on the struct.
    /// </summary>
    internal class IncludeWorksheduleFieldsDescriptor : DataDescriptor
    {
      #region Overridable Members
      protected override bool IsSupportedCore(MemberInfo member)
      {
        return member == workScheduleIdMember || member == rateModifierMember || base.IsSupportedCore(member);
      }
      #endregion
      #region Constants
      /// <summary>
      /// Resolved once from the lambdas and compared with == against each member being checked.
      /// </summary>
      private static readonly MemberInfo workScheduleIdMember = Linq.Member((ResourceAssignmentIdentityData data) => data.WorkScheduleId);
      private static readonly MemberInfo rateModifierMember = Linq.Member((ResourceAssignmentIdentityData data) => data.RateModifier);
      #endregion
    }
    #endregion
    #region IncludeLaborFieldsDescriptor
    /// <summary>
    /// Adds LaborCategoryId on top of the work schedule members, so all three DataColumn(false)
    /// members are accepted.
    /// </summary>
    internal sealed class IncludeLaborFieldsDescriptor : IncludeWorksheduleFieldsDescriptor
    {
      #region Overridable Members
      protected override bool IsSupportedCore(MemberInfo member)
      {
        return member == laborCategoryIdMember || base.IsSupportedCore(member);
      }
      #endregion
      #region Constants
      private static readonly MemberInfo laborCategoryIdMember = Linq.Member((ResourceAssignmentIdentityData data) => data.LaborCategoryId);
      #endregion
    }
    #endregion
  }

  [System.Serializable,
    DataContainer]
  internal struct ResourceAssignmentInfoData
  {
    #region Methods
    /// <summary>
    /// Fee follows the identity's trailing Master fields, so with Master clear neither is written
    /// and the stream holds only the selected field containers.
    /// </summary>
    internal void WriteContent(DataUnitWriter writer, CoreDataFlags dataFlags = CoreDataFlags.All)
    {
      Identity.WriteContent(writer, dataFlags);
      if ((dataFlags & CoreDataFlags.Master) != 0)
        writer.Write(Fee);
    }
    
    internal void ReadContent(DataUnitReader reader, CoreDataFlags dataFlags = CoreDataFlags.All)
    {
      Identity.ReadContent(reader, dataFlags);
      if ((dataFlags & CoreDataFlags.Master) != 0)
        reader.Read(out Fee);
    }
    #endregion
    #region Fields
    internal ResourceAssignmentIdentityData Identity;
    internal double? Fee;
    #endregion
  }
}
