/*
 * Turns stored event records back into typed event-data objects, and turns proposal snapshot
 * objects into persistence data objects. Both DeserializeEventData overloads pass the raw JSON
 * through DataUpgradeHelper.Upgrade, then choose the target type by the record's DataType and
 * parse the upgraded text. The data builders all work the same way: create an empty data object,
 * let a matching Map overload fill it, and return it. Some builders take extra ids (table,
 * resource, destination, pool) that are handed on to Map with the snapshot. The two ZoneTimestamp
 * methods form a JSON round trip through the shared Settings member.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Serialization.JsonNet;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        /// <summary>
        /// Rebuilds the event payload of a proposal breakdown structure record. The result's
        /// concrete type is picked only by dto.DataType, and the JSON is parsed by
        /// DeserializeJSONToData. A DataType that no case lists throws InvalidOperationException,
        /// with the type in the message.
        /// </summary>
        public static IEventData DeserializeEventData(ProposalBreakdownStructureEventInfoData dto)
        {
            // The switch parses this returned string, not dto.Data, so whatever the helper
            // rewrites for a given DataType is in place before parsing. The call runs before the
            // type is checked, so it also runs for a type the switch then rejects.
            var upgradedData = DataUpgradeHelper.Upgrade(dto.DataType, dto.Data);
            
            switch (dto.DataType)
            {
                case EventType.ProposalBreakdownStructureCreated:
                    return DeserializeJSONToData<ProposalBreakdownStructureCreatedData>(upgradedData);
                    
                case EventType.ProposalBreakdownStructureCommentCreated:
                    return DeserializeJSONToData<ProposalBreakdownStructureCommentCreatedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureCommentDeleted:
                    return DeserializeJSONToData<ProposalBreakdownStructureCommentDeletedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureReplyAdded:
                    return DeserializeJSONToData<ProposalBreakdownStructureReplyAddedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureReplyRemoved:
                    return DeserializeJSONToData<ProposalBreakdownStructureReplyRemovedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureFollowerAdded:
                    return DeserializeJSONToData<ProposalBreakdownStructureFollowerAddedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureFollowerRemoved:
                    return DeserializeJSONToData<ProposalBreakdownStructureFollowerRemovedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureRenamed:
                    return DeserializeJSONToData<ProposalBreakdownStructureRenamedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureMoved:
                    return DeserializeJSONToData<ProposalBreakdownStructureMovedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureMovedAsRoot:
                    return DeserializeJSONToData<ProposalBreakdownStructureMovedAsRootData>(upgradedData);

                case EventType.ProposalBreakdownStructureImported:
                    return DeserializeJSONToData<ProposalBreakdownStructureImportedData>(upgradedData);

                case EventType.ProposalBreakdownStructureCopied:
                    return DeserializeJSONToData<ProposalBreakdownStructureCopiedData>(upgradedData);

                // Task events are accepted here as well, so a breakdown structure record may carry
                // them. TaskDeleted is accepted only by this overload and not by the
                // TaskEventInfoData one.
                case EventType.TaskCreated:
                    return DeserializeJSONToData<TaskCreatedData>(upgradedData);
                    
                case EventType.TaskDeleted:
                    return DeserializeJSONToData<TaskDeletedData>(upgradedData);

                case EventType.TaskImported:
                    return DeserializeJSONToData<TaskImportedData>(upgradedData);

                case EventType.TaskCopied:
                    return DeserializeJSONToData<TaskCopiedData>(upgradedData);
                
                case EventType.ProposalBreakdownStructureLocked:
                    return DeserializeJSONToData<ProposalBreakdownStructureLockedData>(upgradedData);

                case EventType.ProposalBreakdownStructureUnlocked:
                    return DeserializeJSONToData<ProposalBreakdownStructureUnlockedData>(upgradedData);
                
                case EventType.PBSWorkflowStepAssignmentAdvanced:
                    return DeserializeJSONToData<PBSWorkflowStepAssignmentAdvancedData>(upgradedData);
                
                case EventType.PBSWorkflowStepAssignmentRejected:
                    return DeserializeJSONToData<PBSWorkflowStepAssignmentRejectedData>(upgradedData);
                    
                case EventType.PBSWorkflowStepAssignmentOverriden:
                    return DeserializeJSONToData<PBSWorkflowStepAssignmentOverridenData>(upgradedData);

                case EventType.PBSWorkflowStepAssignmentCreated:
                    return DeserializeJSONToData<PBSWorkflowStepAssignmentCreatedData>(upgradedData);
                    
                // Reached for any DataType missing from the list above, including task-only types
                // such as TaskCommentCreated. Adding a new event type therefore needs a case here
                // to be readable from this record type.
                default:
                    throw new InvalidOperationException("Invalid Event Type: " + dto.DataType); 
            }
        }

        /// <summary>
        /// The same upgrade-then-switch flow for task event records. The accepted set differs from
        /// the breakdown structure overload: it has the task comment, reply, follower, duration,
        /// period, travel and workflow events, but not TaskDeleted. Any other DataType throws
        /// InvalidOperationException.
        /// </summary>
        public static IEventData DeserializeEventData(TaskEventInfoData dto)
        {
            // As in the other overload, the upgraded text is what gets parsed, and the upgrade
            // runs before the type is validated.
            var upgradedData = DataUpgradeHelper.Upgrade(dto.DataType, dto.Data);

            switch (dto.DataType)
            {
                case EventType.TaskCreated:
                    return DeserializeJSONToData<TaskCreatedData>(upgradedData);

                case EventType.TaskCommentCreated:
                    return DeserializeJSONToData<TaskCommentCreatedData>(upgradedData);

                case EventType.TaskCommentDeleted:
                    return DeserializeJSONToData<TaskCommentDeletedData>(upgradedData);

                case EventType.TaskReplyAdded:
                    return DeserializeJSONToData<TaskReplyAddedData>(upgradedData);

                case EventType.TaskReplyRemoved:
                    return DeserializeJSONToData<TaskReplyRemovedData>(upgradedData);

                case EventType.TaskFollowerAdded:
                    return DeserializeJSONToData<TaskFollowerAddedData>(upgradedData);

                case EventType.TaskFollowerRemoved:
                    return DeserializeJSONToData<TaskFollowerRemovedData>(upgradedData);


                case EventType.TaskRenamed:
                    return DeserializeJSONToData<TaskRenamedData>(upgradedData);


                case EventType.TaskDurationChanged:
                    return DeserializeJSONToData<TaskDurationChangedData>(upgradedData);

                case EventType.TaskPeriodChanged:
                    return DeserializeJSONToData<TaskPeriodChangedData>(upgradedData);

                case EventType.TaskImported:
                    return DeserializeJSONToData<TaskImportedData>(upgradedData);

                case EventType.TaskCopied:
                    return DeserializeJSONToData<TaskCopiedData>(upgradedData);

                case EventType.TaskTravelUpdated:
                    return DeserializeJSONToData<TaskTravelUpdatedData>(upgradedData);

                case EventType.TaskWorkflowStepAssignmentAdvanced:
                    return DeserializeJSONToData<TaskWorkflowStepAssignmentAdvancedData>(upgradedData);

                case EventType.TaskWorkflowStepAssignmentRejected:
                    return DeserializeJSONToData<TaskWorkflowStepAssignmentRejectedData>(upgradedData);

                case EventType.TaskWorkflowStepAssignmentOverriden:
                    return DeserializeJSONToData<TaskWorkflowStepAssignmentOverridenData>(upgradedData);

                case EventType.TaskLocked:
                    return DeserializeJSONToData<TaskLockedData>(upgradedData);

                case EventType.TaskUnlocked:
                    return DeserializeJSONToData<TaskUnlockedData>(upgradedData);

                case EventType.TaskWorkflowStepAssignmentCreated:
                    return DeserializeJSONToData<TaskWorkflowStepAssignmentCreatedData>(upgradedData);

                // A type accepted by the breakdown structure overload but not listed here, such as
                // TaskDeleted, ends up in this branch.
                default:
                    throw new InvalidOperationException("Invalid Event Type: " + dto.DataType);
            }
        }

        /// <summary>
        /// Builds a new settings object on every call, so callers never share or change one
        /// instance through this method.
        /// </summary>
        private static JsonSerializerSettings GetSettings()
        {
            var settings = new JsonSerializerSettings();

            // Registers the NodaTime converters and resolves time zone ids against the TZDB
            // provider, so zone-bearing values can be written and read back with their zone.
            settings.ConfigureForNodaTime(DateTimeZoneProviders.Tzdb);
            // Stops the JSON reader from turning date-like strings into DateTime before the
            // NodaTime converters see them. Without this, offset and zone text could be changed or
            // lost before conversion.
            settings.DateParseHandling = DateParseHandling.None;

            return settings;
        }

        #region Serialization and Deserialization

        /// <summary>
        /// Serializes only the wrapped Value of the timestamp, not the ZoneTimestamp object itself.
        /// This is what lets DeserializeZoneTimestamp below read the text straight back as a
        /// ZonedDateTime.
        /// </summary>
        public static string SerializeZoneTimestampToJSON(ZoneTimestamp timestamp)
        {
            return JsonConvert.SerializeObject(timestamp.Value, Settings);
        }

        /// <summary>
        /// The reverse of SerializeZoneTimestampToJSON. It expects the JSON text that method
        /// writes, meaning a serialized ZonedDateTime, and it uses the same Settings so both
        /// directions agree on the format.
        /// </summary>
        public static ZoneTimestamp DeserializeZoneTimestamp(string timestamp)
        {
            var zonedDateTime = JsonConvert.DeserializeObject<ZonedDateTime>(timestamp, Settings);

            return new ZoneTimestamp(zonedDateTime);
        }

        #endregion

        #region Data Builders

        /// <summary>
        /// Each builder in this region allocates an empty target and relies on the Map overload for
        /// the pair of types to fill it. The overload chosen is fixed at compile time by the static
        /// types of data and snapshot.
        /// </summary>
        public static AccountingCalendarLibraryData GetData(this Estimator.Data.Proposal.AccountingCalendarLibrarySnapshot snapshot)
        {
            var data = new AccountingCalendarLibraryData();
            
            Map(data, snapshot);

            return data;
        }

        /// <summary>
        /// Not an extension method, unlike the accounting calendar builder above, so it must be
        /// called as DataHelper.GetData(snapshot).
        /// </summary>
        public static CurveLibraryData GetData(Estimator.Data.Proposal.CurveLibrarySnapshot snapshot)
        {
            var data = new CurveLibraryData();

            Map(data, snapshot);

            return data;
        }

        public static IndirectPoolLibraryData GetData(this Estimator.Data.Proposal.IndirectPoolLibrarySnapshot snapshot)
        {
            var data = new IndirectPoolLibraryData();

            Map(data, snapshot);

            return data;
        }

        public static RateBandLibraryData GetData(this Estimator.Data.Proposal.RateBandLibrarySnapshot snapshot)
        {
            var data = new RateBandLibraryData();

            Map(data, snapshot);

            return data;
        }

        public static ResourceFieldLibraryData GetData(this Estimator.Data.Proposal.ResourceFieldLibrarySnapshot snapshot)
        {
            var data = new ResourceFieldLibraryData();

            Map(data, snapshot);

            return data;
        }

        public static ResourceLibraryData GetData(this Estimator.Data.Proposal.ResourceLibrarySnapshot snapshot)
        {
            var data = new ResourceLibraryData();

            Map(data, snapshot);

            return data;
        }

        /// <summary>
        /// Also not an extension method. The snapshot type is TravelExpenseLibrarySnapshot, while
        /// the result is TravelExpenseDefinitionLibraryData.
        /// </summary>
        public static TravelExpenseDefinitionLibraryData GetData(Estimator.Data.Proposal.TravelExpenseLibrarySnapshot snapshot)
        {
            var data = new TravelExpenseDefinitionLibraryData();

            Map(data, snapshot);

            return data;
        }

        public static DestinationLibraryData GetData(Estimator.Data.Proposal.DestinationLibrarySnapshot snapshot)
        {
            var data = new DestinationLibraryData();

            Map(data, snapshot);

            return data;
        }

        public static AccountingCalendarData GetData(this Estimator.Data.Proposal.AccountingCalendarSnapshot snapshot)
        {
            var data = new AccountingCalendarData();

            Map(data, snapshot);

            return data;
        }

        /// <summary>
        /// Called as a plain static method. Only some of the single-snapshot builders here are
        /// declared with this.
        /// </summary>
        public static CurveData GetData(Estimator.Data.Proposal.CurveSnapshot snapshot)
        {
            var data = new CurveData();

            Map(data, snapshot);

            return data;
        }

        public static IndirectPoolData GetData(this Estimator.Data.Proposal.IndirectPoolSnapshot snapshot)
        {
            var indirectPoolData = new IndirectPoolData();

            Map(indirectPoolData, snapshot);

            return indirectPoolData;
        }

        public static RateBandData GetData(this Estimator.Data.Proposal.RateBandSnapshot snapshot)
        {
            var data = new RateBandData();

            Map(data, snapshot);

            return data;
        }

        public static ResourceFieldData GetData(this Estimator.Data.Proposal.ResourceFieldSnapshot snapshot)
        {
            var data = new ResourceFieldData();

            Map(data, snapshot);

            return data;
        }

        public static ResourceFieldValueData GetData(this Estimator.Data.Proposal.ResourceFieldValueSnapshot snapshot)
        {
            var data = new ResourceFieldValueData();

            Map(data, snapshot);

            return data;
        }

        public static ResourceData GetData(this Estimator.Data.Proposal.ResourceSnapshot snapshot)
        {
            var data = new ResourceData();

            Map(data, snapshot);

            return data;
        }

        public static TravelExpenseDefinitionData GetData(Estimator.Data.Proposal.TravelExpenseDefinitionSnapshot snapshot)
        {
            var data = new TravelExpenseDefinitionData();

            Map(data, snapshot);

            return data;
        }

        public static DestinationData GetData(Estimator.Data.Proposal.DestinationSnapshot snapshot)
        {
            var data = new DestinationData();

            Map(data, snapshot);

            return data;
        }

        public static DirectRateTableData GetData(Estimator.Data.Proposal.DirectRateTableSnapshot snapshot)
        {
            var data = new DirectRateTableData();

            Map(data, snapshot);

            return data;
        }

        /// <summary>
        /// Overload resolution tells this apart from the next builder by parameter count: one Guid
        /// gives a single element, two Guids give the element's default resource field array.
        /// </summary>
        public static DirectRateTableElementData GetData(Estimator.Data.Proposal.DirectRateTableSnapshot.DirectRateElementSnapshot snapshot, Guid directRateTableId)
        {
            var data = new DirectRateTableElementData();

            Map(data, snapshot, directRateTableId);

            return data;
        }

        /// <summary>
        /// Builds one entry per item in snapshot.ResourceFields, in the same order, and stamps each
        /// entry with both ids through Map. For example, three resource fields give an array of
        /// length three where data[1] comes from ResourceFields[1]. An empty list gives an empty
        /// array, and ResourceFields must not be null.
        /// </summary>
        public static DefaultResourceFieldInfoData[] GetData(Estimator.Data.Proposal.DirectRateTableSnapshot.DirectRateElementSnapshot snapshot, Guid resourceId, Guid directRateTableId)
        {
            var length = snapshot.ResourceFields.Count;
            var data = new DefaultResourceFieldInfoData[length];

            for (int i = 0; i < length; i++)
            {
                data[i] = new DefaultResourceFieldInfoData();

                Map(data[i], snapshot.ResourceFields[i], resourceId, directRateTableId);
            }

            return data;
        }

        /// <summary>
        /// Same parameter types as GetTravelDefaultResourceFieldData below. C# cannot overload on
        /// return type alone, which is why that builder has a different name.
        /// </summary>
        public static DefaultResourceFieldInfoData GetData(Estimator.Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot, Guid resourceId, Guid directRateTableId)
        {
            var data = new DefaultResourceFieldInfoData();

            Map(data, snapshot, resourceId, directRateTableId);

            return data;
        }

        public static IndirectRateTableData GetData(Estimator.Data.Proposal.IndirectRateTableSnapshot snapshot)
        {
            var data = new IndirectRateTableData();

            Map(data, snapshot);

            return data;
        }

        public static IndirectRateTableElementData GetData(Estimator.Data.Proposal.IndirectRateTableSnapshot.IndirectRateTableElementSnapshot snapshot, Guid directRateTableId)
        {
            var data = new IndirectRateTableElementData();

            Map(data, snapshot, directRateTableId);

            return data;
        }

        /// <summary>
        /// Unlike the single-snapshot overload below, this skips any snapshot whose Rates is null
        /// or empty, so the result can be shorter than the input. For example, with three snapshots
        /// where the second has Rates == null, the array holds two entries, built from the first
        /// and third. Indexes therefore do not line up with the input list.
        /// </summary>
        public static IndirectRateInfoData[] GetData(IList<Estimator.Data.Proposal.IndirectRateInfoSnapshot> snapshots, Guid indirectPoolId, Guid indirectRateTableId)
        {
            var rates = new List<IndirectRateInfoData>();

            for (int i = 0; i < snapshots.Count; i++)
            {
                if (snapshots[i].Rates != null && snapshots[i].Rates.Count > 0)
                {
                    var data = new IndirectRateInfoData();

                    // Only the snapshot's Rates list and IndirectElement are passed on, together
                    // with the pool and table ids, and not the snapshot itself.
                    Map(data, snapshots[i].Rates, indirectPoolId, indirectRateTableId, snapshots[i].IndirectElement);

                    rates.Add(data);
                }
            }

            return rates.ToArray();
        }

        /// <summary>
        /// Does not check Rates, so null or empty Rates go straight to Map, unlike the filtered
        /// list builder above.
        /// </summary>
        public static IndirectRateInfoData GetData(Estimator.Data.Proposal.IndirectRateInfoSnapshot snapshot, Guid indirectPoolId, Guid indirectRateTableId)
        {
            var data = new IndirectRateInfoData();

            Map(data, snapshot.Rates, indirectPoolId, indirectRateTableId, snapshot.IndirectElement);

            return data;
        }

        public static RateBandTableData GetData(Estimator.Data.Proposal.RateBandTableSnapshot snapshot)
        {
            var data = new RateBandTableData();

            Map(data, snapshot);

            return data;
        }

        public static RateBandTableElementData GetData(Estimator.Data.Proposal.RateBandTableSnapshot.RateBandTableElementSnapshot snapshot, Guid rateBandTableId)
        {
            var data = new RateBandTableElementData();

            Map(data, snapshot, rateBandTableId);

            return data;
        }

        public static TravelRateTableData GetData(Estimator.Data.Proposal.TravelRateTableSnapshot snapshot)
        {
            var data = new TravelRateTableData();

            Map(data, snapshot);

            return data;
        }

        public static TravelRateTableElementData GetData(Estimator.Data.Proposal.TravelRateTableSnapshot.DestinationElementSnapshot snapshot, Guid travelRateTableId)
        {
            var data = new TravelRateTableElementData();

            Map(data, snapshot, travelRateTableId);

            return data;
        }

        /// <summary>
        /// Travel counterpart of the direct-rate resource field builder. Output has one entry per
        /// ResourceFields item, in the same order, each mapped with the destination and travel rate
        /// table ids.
        /// </summary>
        public static DefaultTravelResourceFieldInfoData[] GetData(Estimator.Data.Proposal.TravelRateTableSnapshot.DestinationElementSnapshot snapshot, Guid destinationId, Guid travelRateTableId)
        {
            var length = snapshot.ResourceFields.Count;
            var data = new DefaultTravelResourceFieldInfoData[length];

            for (int i = 0; i < length; i++)
            {
                data[i] = new DefaultTravelResourceFieldInfoData();

                Map(data[i], snapshot.ResourceFields[i], destinationId, travelRateTableId);
            }

            return data;
        }

        /// <summary>
        /// Named separately because GetData with these exact parameter types already exists and
        /// returns DefaultResourceFieldInfoData.
        /// </summary>
        public static DefaultTravelResourceFieldInfoData GetTravelDefaultResourceFieldData(Estimator.Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot, Guid destinationId, Guid travelRateTableId)
        {
            var data = new DefaultTravelResourceFieldInfoData();

            Map(data, snapshot, destinationId, travelRateTableId);
            return data;
        }

        /// <summary>
        /// Builds one expense entry per ElementExpenses item, in the same order, and attaches the
        /// default resource fields to each one. An empty ElementExpenses list gives an empty array.
        /// </summary>
        public static TravelRateTableElementExpenseData[] GetElementExpensesData(Estimator.Data.Proposal.TravelRateTableSnapshot.DestinationElementSnapshot snapshot, Guid destinationId, Guid travelRateTableId)
        {
            var length = snapshot.ElementExpenses.Count;
            var data = new TravelRateTableElementExpenseData[length];


            for (int i = 0; i < length; i++)
            {
                // Must run before the next line: the resource-field call reads
                // data[i].TravelExpenseDefinitionId, which holds whatever the Map call inside this
                // builder left there. If the lines were swapped, data[i] would still be null at
                // that point.
                data[i] = GetData(snapshot.ElementExpenses[i], destinationId, travelRateTableId);
                // Calls the four-argument GetData overload, which passes the expense definition id
                // taken from the entry built on the previous line.
                data[i].DefaultResourceFields = GetData(snapshot.ElementExpenses[i], destinationId, travelRateTableId, data[i].TravelExpenseDefinitionId);
            }

            return data;
        }

        /// <summary>
        /// Builds a single expense entry. GetElementExpensesData uses it for each expense before
        /// attaching that expense's default resource fields.
        /// </summary>
        public static TravelRateTableElementExpenseData GetData(Estimator.Data.Proposal.TravelRateTableSnapshot.TravelElementExpenseSnapshot snapshot, Guid destinationId, Guid travelRateTableId)
        {
            var data = new TravelRateTableElementExpenseData();

            Map(data, snapshot, destinationId, travelRateTableId);

            return data;
        }


        #endregion
    }
}
