/*
 * Compares EF data rows with snapshot objects field by field, and merges snapshot child
 * collections into the EF child lists. Map copies an entity lock snapshot onto its data row and
 * then hands over to MergeEntityLockObjects. Each Equals overload returns true only when every
 * field it lists matches; fields it does not list are never compared. The merge methods share one
 * pattern: index the existing rows in a dictionary by key, update rows whose key appears in the
 * source, create rows for new keys with the parent id set, then remove rows whose key was never
 * seen.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Newtonsoft.Json;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        /// <summary>
        /// Map the specified <see cref="EntityLockSnapshot"/> object to a <see cref="EntityLockData"/> object.
        /// </summary>
        public static void Map(EntityLockData target, EntityLockSnapshot source)
        {
            target.Id = source.Id;
            target.ProposalId = source.Proposal;
            // LockedIn is stored as the JSON text from SerializeZoneTimestampToJSON, not as the
            // raw timestamp.
            target.LockedIn = SerializeZoneTimestampToJSON(source.LockedIn);
            target.RootId = source.Source;
            // The Type column holds SourceType cast to byte, so the stored value is the enum's
            // underlying value narrowed to a byte.
            target.Type = (byte)source.SourceType;
            target.UserId = source.User;
            target.UserName = source.UserName;

            // The scalar columns are set before the child lock objects are merged.
            MergeEntityLockObjects(target, source);
        }

        #region Core Snapshot Equality Comparers

        /// <summary>
        /// Each library container row matches when Id, ProposalId and LastSync agree. Content
        /// changes that leave LastSync unchanged are not detected here. The cast makes the
        /// comparison use the Id declared on DataBaseSnapshot, whatever the derived snapshot type
        /// declares.
        /// </summary>
        static bool Equals(CurveLibraryData dto, CurveLibrarySnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.LastSync == snapshot.LastSync;
        }

        static bool Equals(IndirectPoolLibraryData dto, IndirectPoolLibrarySnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.LastSync == snapshot.LastSync;
        }

        static bool Equals(RateBandLibraryData dto, RateBandLibrarySnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.LastSync == snapshot.LastSync;
        }

        static bool Equals(ResourceFieldLibraryData dto, ResourceFieldLibrarySnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.LastSync == snapshot.LastSync;
        }

        static bool Equals(ResourceLibraryData dto, ResourceLibrarySnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.LastSync == snapshot.LastSync;
        }

        static bool Equals(TravelExpenseDefinitionLibraryData dto, TravelExpenseLibrarySnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.LastSync == snapshot.LastSync;
        }

        static bool Equals(DestinationLibraryData dto, DestinationLibrarySnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.LastSync == snapshot.LastSync;
        }

        #endregion

        #region Library Equality Comparers

        /// <summary>
        /// SequenceEqual compares element by element in order, so AccountingHours matches only when
        /// SerializeCustomData yields the same elements in the same sequence. A null
        /// AccountingHours on the row makes SequenceEqual throw.
        /// </summary>
        static bool Equals(AccountingCalendarData dto, AccountingCalendarSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description
                   && dto.AccountingHours.SequenceEqual(SerializeCustomData(snapshot.AccountingHours.ToArray()));
        }

        /// <summary>
        /// WeightValues is compared as text against freshly serialized JSON, so equal weights
        /// serialized with different formatting or ordering count as a difference. Type is compared
        /// through its int value.
        /// </summary>
        static bool Equals(CurveData dto, CurveSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description
                   && dto.Type == (int) snapshot.Type
                   && dto.WeightValues == SerializeDataToJSON(snapshot.Weights);
        }

        static bool Equals(IndirectPoolData dto, IndirectPoolSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description;
        }

        /// <summary>
        /// Only Id, Name, Description and InputType decide equality for a rate band.
        /// </summary>
        static bool Equals(RateBandData dto, RateBandSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description
                   && dto.InputType == snapshot.InputType;
        }

        /// <summary>
        /// Resource fields compare Position as well, so reordering alone makes a field unequal.
        /// </summary>
        static bool Equals(ResourceFieldData dto, ResourceFieldSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.DataType == snapshot.DataType
                   && dto.Position == snapshot.Position;
        }

        static bool Equals(ResourceFieldValueData dto, ResourceFieldValueSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description;
        }

        /// <summary>
        /// A resource matches on Id, Name, Description, Type, Class and InputType; no other
        /// resource data is checked.
        /// </summary>
        static bool Equals(ResourceData dto, ResourceSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description
                   && dto.Type == snapshot.Type
                   && dto.Class == snapshot.Class
                   && dto.InputType == snapshot.InputType;
        }

        /// <summary>
        /// Type and DefaultQuantityFormula are compared through their int values against the stored
        /// integers.
        /// </summary>
        static bool Equals(TravelExpenseDefinitionData dto, TravelExpenseDefinitionSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Position == snapshot.Position
                   && dto.Type == (int) snapshot.Type
                   && dto.DefaultQuantityFormula == (int) snapshot.DefaultQuantityFormula;
        }

        static bool Equals(DestinationData dto, DestinationSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description;
        }

        #endregion

        #region Rate Table Equality Comparers

        /// <summary>
        /// IndirectRateTable is dereferenced without a null check, so the snapshot must reference
        /// an indirect rate table. RateBandTable uses ?. instead, and a missing rate band table
        /// gives null, which matches only a null RateBandTableId. The comparison also covers the
        /// conflict flag and LastSync.
        /// </summary>
        static bool Equals(DirectRateTableData dto, DirectRateTableSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description
                   && dto.IndirectRateTableId == ((DataBaseSnapshot)snapshot.IndirectRateTable).Id
                   && dto.RateBandTableId == ((DataBaseSnapshot)snapshot.RateBandTable)?.Id
                   && dto.Conflicted == snapshot.IsConflicted
                   && dto.LastSync == snapshot.LastSync;
        }

        /// <summary>
        /// Elements are matched by content, not by their own id. Resource.Id.Value throws when the
        /// resource id is null, so every element snapshot must carry a resource id.
        /// </summary>
        static bool Equals(DirectRateTableElementData dto, DirectRateTableSnapshot.DirectRateElementSnapshot snapshot)
        {
            return dto.ResourceId == snapshot.Resource.Id.Value
                   && dto.IndirectPoolId == snapshot.IndirectPool.Id
                   && dto.RateBandId == snapshot.RateBand.Id
                   && dto.AccountingCalendarId == snapshot.AccountingCalendar.Id
                   && dto.BTLPosition == snapshot.BTLPosition
                   && dto.DefaultRate == snapshot.RateInfo.DefaultRate;
        }

        /// <summary>
        /// A default field info matches when the same field definition points at the same value id.
        /// </summary>
        static bool Equals(DefaultResourceFieldInfoData dto, DefaultResourceFieldInfoSnapshot snapshot)
        {
            return dto.ResourceFieldId == snapshot.Definition
                   && dto.ResourceFieldValueId == snapshot.Value;
        }

        /// <summary>
        /// AlgorithmData, Timescale and AssetTable are compared with ==, which compares reference
        /// types by reference unless they overload the operator.
        /// </summary>
        static bool Equals(IndirectRateTableData dto, IndirectRateTableSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description
                   && dto.AlgorithmData == snapshot.AlgorithmData
                   && dto.TotalPriceElementName == snapshot.TotalPriceElementName
                   && dto.Timescale == snapshot.Timescale
                   && dto.AssetTable == snapshot.AssetTable;
        }

        /// <summary>
        /// An indirect element is equal on its pool id alone, and IndirectPool.Id must have a
        /// value.
        /// </summary>
        static bool Equals(IndirectRateTableElementData dto, IndirectRateTableSnapshot.IndirectRateTableElementSnapshot snapshot)
        {
            return dto.IndirectPoolId == snapshot.IndirectPool.Id.Value;
        }

        static bool Equals(RateBandTableData dto, RateBandTableSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description;
        }

        /// <summary>
        /// A rate band element matches on band id, band type and default rate; the double rates are
        /// compared exactly.
        /// </summary>
        static bool Equals(RateBandTableElementData dto, RateBandTableSnapshot.RateBandTableElementSnapshot snapshot)
        {
            return dto.RateBandId == snapshot.RateBand.Id.Value
                   && dto.BandType == snapshot.BandType
                   && dto.DefaultRate == snapshot.RateInfo.DefaultRate;
        }

        /// <summary>
        /// Every weekly and monthly rental car setting takes part in the comparison, together with
        /// the conflict flag and LastSync.
        /// </summary>
        static bool Equals(TravelRateTableData dto, TravelRateTableSnapshot snapshot)
        {
            return dto.Id == ((DataBaseSnapshot)snapshot).Id
                   && dto.ProposalId == snapshot.ProposalId
                   && dto.Name == snapshot.Name
                   && dto.Description == snapshot.Description
                   && dto.EnableWeeklyRentalCarRate == snapshot.EnableWeeklyRentalCarRate
                   && dto.EnableWeeklyRentalCarQuantity == snapshot.EnableWeeklyRentalCarQuantity
                   && dto.DaysPerWeek == snapshot.DaysPerWeek
                   && dto.EnableMonthlyRentalCarRate == snapshot.EnableMonthlyRentalCarRate
                   && dto.EnableMonthlyRentalCarQuantity == snapshot.EnableMonthlyRentalCarQuantity
                   && dto.DaysPerMonth == snapshot.DaysPerMonth
                   && dto.Conflicted == snapshot.IsConflicted
                   && dto.LastSync == snapshot.LastSync;
        }

        /// <summary>
        /// Both Destination.Id and Resource.Id must have values, or .Value throws.
        /// </summary>
        static bool Equals(TravelRateTableElementData dto, TravelRateTableSnapshot.DestinationElementSnapshot snapshot)
        {
            return dto.DestinationId == snapshot.Destination.Id.Value
                   && dto.ResourceId == snapshot.Resource.Id.Value
                   && dto.Comment == snapshot.Comment;
        }

        static bool Equals(DefaultTravelResourceFieldInfoData dto, DefaultResourceFieldInfoSnapshot snapshot)
        {
            return dto.ResourceFieldId == snapshot.Definition
                   && dto.ResourceFieldValueId == snapshot.Value;
        }

        /// <summary>
        /// Each RateInfo may be null. ?. then yields null, which matches only a null DefaultRate
        /// column. Resource.Id is compared without .Value, so a null id matches a null ResourceId.
        /// </summary>
        static bool Equals(TravelRateTableElementExpenseData dto, TravelRateTableSnapshot.TravelElementExpenseSnapshot snapshot)
        {
            return dto.TravelExpenseDefinitionId == snapshot.ExpenseId
                   && dto.DefaultRate == snapshot.RateInfo?.DefaultRate
                   && dto.DefaultRate2 == snapshot.RateInfo2?.DefaultRate
                   && dto.DefaultRate3 == snapshot.RateInfo3?.DefaultRate
                   && dto.ResourceId == snapshot.Resource.Id;
        }

        static bool Equals(DefaultTravelExpenseResourceFieldInfoData dto, DefaultResourceFieldInfoSnapshot snapshot)
        {
            return dto.ResourceFieldId == snapshot.Definition
                   && dto.ResourceFieldValueId == snapshot.Value;
        }

        #endregion

        #region Resource Alias Merge Methods

        /// <summary>
        /// dto.Values is reconciled against snapshot.Values by Id. Example: stored ids {A, B} and
        /// snapshot ids {B, C}. B is mapped in place and removed from the dictionary. C is created
        /// with LocalResourceCustomFieldId set. A is left in the dictionary and is removed from the
        /// list. The result is {B, C}.
        /// </summary>
        static void MergeValues(LocalResourceCustomFieldData dto, LocalResourceCustomFieldSnapshot snapshot)
        {
            // With no stored list and an empty snapshot, the list is left null rather than
            // becoming an empty list. A non-null list with an empty snapshot instead loses all its
            // rows.
            if (dto.Values == null && snapshot.Values.Count == 0)
                return;

            if (dto.Values == null)
                dto.Values = new List<LocalResourceCustomFieldValueData>(snapshot.Values.Count);

            var items = dto.Values;
            var valueSnapshots = snapshot.Values;
            // ToDictionary throws if two stored values share an Id.
            var dataMap = items.ToDictionary(v => v.Id);

            foreach (var valueSnapshot in valueSnapshots)
            {
                if (dataMap.TryGetValue(valueSnapshot.Id, out var data))
                {
                    Map(data, valueSnapshot);
                    // Removing matched keys is what leaves only stale rows in the dictionary for
                    // the final loop.
                    dataMap.Remove(valueSnapshot.Id);
                    continue;
                }

                data = GetData(valueSnapshot);
                // New rows need the parent id set here, since GetData builds them from the value
                // snapshot alone.
                data.LocalResourceCustomFieldId = snapshot.Id;
                items.Add(data);
            }

            // Remaining items in dictionary are to be removed
            foreach (var item in dataMap)
            {
                items.Remove(item.Value);
            }
        }

        /// <summary>
        /// Stored fields are keyed by ResourceFieldId and looked up with each snapshot's
        /// Definition. A matched row is updated through Map; an unmatched definition gets a new row
        /// tied to the alias id. The snapshot count is checked only when no list exists yet.
        /// </summary>
        static void MergeResourceFields(ResourceAliasData dto, ResourceAliasSnapshot snapshot)
        {
            if (dto.ResourceFields == null)
            {
                if (snapshot.ResourceIdentity.ResourceFields.Count == 0)
                    return;

                dto.ResourceFields = new List<AliasResourceFieldInfoData>(snapshot.ResourceIdentity.ResourceFields.Count);
            }

            var items = dto.ResourceFields;
            var resourceFields = snapshot.ResourceIdentity.ResourceFields;
            // Duplicate ResourceFieldId values among stored rows make ToDictionary throw.
            var dataMap = items.ToDictionary(f => f.ResourceFieldId);

            foreach (var fieldSnapshot in resourceFields)
            {
                if (dataMap.TryGetValue(fieldSnapshot.Definition, out var data))
                {
                    Map(data, fieldSnapshot);
                    dataMap.Remove(fieldSnapshot.Definition);
                    continue;
                }

                data = GetData(fieldSnapshot);
                data.ResourceAliasId = snapshot.Id;

                items.Add(data);
            }

            // Remaining items in dictionary are to be removed
            foreach (var item in dataMap)
            {
                items.Remove(item.Value);
            }
        }

        /// <summary>
        /// Only the value id of a matched local field is updated in place, and only when it
        /// differs. New rows get ResourceAliasId from the snapshot.
        /// </summary>
        static void MergeLocalResourceCustomFields(ResourceAliasData dto, ResourceAliasSnapshot snapshot)
        {
            if (dto.LocalResourceCustomFields == null)
            {
                if (snapshot.ResourceIdentity.LocalFields.Count == 0)
                    return;

                dto.LocalResourceCustomFields = new List<AliasLocalResourceCustomFieldInfoData>(snapshot.ResourceIdentity.LocalFields.Count);
            }

            var items = dto.LocalResourceCustomFields;
            var localFields = snapshot.ResourceIdentity.LocalFields;
            var dataMap = items.ToDictionary(f => f.LocalResourceCustomFieldId);

            foreach (var fieldSnapshot in localFields)
            {
                if (dataMap.TryGetValue(fieldSnapshot.Definition, out var data))
                {
                    // The guard leaves the property untouched when the stored value id already
                    // equals the snapshot value.
                    if (data.LocalResourceCustomFieldValueId != fieldSnapshot.Value)
                        data.LocalResourceCustomFieldValueId = fieldSnapshot.Value;

                    dataMap.Remove(fieldSnapshot.Definition);
                    continue;
                }

                data = GetData(fieldSnapshot);
                data.ResourceAliasId = snapshot.Id;

                items.Add(data);
            }

            // Remaining items in dictionary are to be removed
            foreach (var item in dataMap)
            {
                items.Remove(item.Value);
            }
        }

        #endregion

        #region Additional Info Merge Methods

        /// <summary>
        /// Rows are keyed by Period from the dictionary key, and resourceEstimateDataId is stamped
        /// on each new row.
        /// </summary>
        static void MergeDiscreteValues(ResourceEstimateData dto, IDictionary<int, double> sourceList, Guid resourceEstimateDataId)
        {
            // If every source value is zero, an empty list is still created here, because only
            // Count is checked.
            if (dto.DiscreteValues == null)
            {
                if (sourceList.Count == 0)
                    return;

                dto.DiscreteValues = new List<DiscreteValueData>(sourceList.Count);
            }

            var items = dto.DiscreteValues;
            var dataMap = items.ToDictionary(v => v.Period);

            foreach (var valuePair in sourceList)
            {
                // A zero value is skipped without touching the dictionary. An existing row for
                // that period therefore stays in the dictionary and is removed below. Example:
                // stored {1:5, 2:3} and source {1:5, 2:0, 3:4}. Period 1 is unchanged. Period 2 is
                // dropped. Period 3 is added. The result is {1:5, 3:4}.
                if (valuePair.Value == 0)
                    continue;

                if (dataMap.TryGetValue(valuePair.Key, out var data))
                {
                    // The doubles are compared exactly, and Map runs only when the stored value
                    // differs.
                    if (data.Value != valuePair.Value)
                    {
                        Map(data, valuePair);
                    }

                    dataMap.Remove(valuePair.Key);
                    continue;
                }

                data = GetData(valuePair);
                data.ResourceEstimateDataId = resourceEstimateDataId;

                items.Add(data);
            }

            // Remaining items in dictionary are to be removed
            foreach (var item in dataMap)
            {
                items.Remove(item.Value);
            }
        }

        /// <summary>
        /// Follows the alias field merge, but reads snapshot.Identity. New rows are built by
        /// GetTravelResourceFieldData and linked through TravelId.
        /// </summary>
        static void MergeResourceFields(TravelData dto, TravelSnapshot snapshot)
        {
            if (dto.ResourceFields == null)
            {
                if (snapshot.Identity.ResourceFields.Count == 0)
                    return;

                dto.ResourceFields = new List<TravelResourceFieldInfoData>(snapshot.Identity.ResourceFields.Count);
            }

            var items = dto.ResourceFields;
            var resourceFields = snapshot.Identity.ResourceFields;
            // ToDictionary throws if two stored travel fields share a ResourceFieldId.
            var dataMap = items.ToDictionary(f => f.ResourceFieldId);

            foreach (var fieldSnapshot in resourceFields)
            {
                if (dataMap.TryGetValue(fieldSnapshot.Definition, out var data))
                {
                    Map(data, fieldSnapshot);
                    dataMap.Remove(fieldSnapshot.Definition);
                    continue;
                }

                data = GetTravelResourceFieldData(fieldSnapshot);
                data.TravelId = snapshot.Id;
                items.Add(data);
            }

            // Remaining items in dictionary are to be removed
            foreach (var item in dataMap)
            {
                items.Remove(item.Value);
            }
        }

        #endregion
    }
}
