/*
 * Converts Entity Framework data records into snapshot objects and turns stored event payloads
 * into typed event data. The snapshot helpers cover travel expense custom fields, travel estimate
 * discrete values, expenses and durations, task custom field definitions, values and durations,
 * activity feed followers, comment replies and security role permissions. Helpers that check for a
 * null source collection return an empty list, array or dictionary instead of null. The follower
 * helpers are async and look up each follower's name through a delegate supplied by the caller.
 * Event decoding passes the stored string through DataUpgradeHelper.Upgrade and then
 * JSON-deserializes the result into a concrete type chosen by the event type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal; 
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration; 
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using TaskData = VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel.TaskData;


namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        /// <summary>
        /// Builds one snapshot per custom field entry, pairing LocalResourceCustomFieldId as
        /// Definition with LocalResourceCustomFieldValueId as Value, in the collection's
        /// enumeration order.
        /// </summary>
        private static IList<ResourceIdentitySnapshot.LocalResourceFieldSnapshot> GetLocalResourceFieldSnapshots(TravelExpenseData dto)
        {
            List<ResourceIdentitySnapshot.LocalResourceFieldSnapshot> result = new List<ResourceIdentitySnapshot.LocalResourceFieldSnapshot>();

            // A null collection yields an empty list rather than null, so callers can iterate the
            // result without a null check.
            if (dto.LocalResourceCustomFields == null)
            {
                return result;
            }
            else
            {
                foreach (TravelExpenseLocalResourceCustomFieldInfoData data in dto.LocalResourceCustomFields)
                {
                    ResourceIdentitySnapshot.LocalResourceFieldSnapshot snapshot = new ResourceIdentitySnapshot.LocalResourceFieldSnapshot
                    {
                        Definition = data.LocalResourceCustomFieldId,
                        Value = data.LocalResourceCustomFieldValueId
                    };
                    result.Add(snapshot);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a period-to-value map from the estimate's discrete values, for example entries
        /// (1, 2.5) and (2, 4.0) give {1: 2.5, 2: 4.0}; a null collection gives an empty
        /// dictionary.
        /// </summary>
        private static IDictionary<Int32, Double> GetTravelEstimateDiscreteValueSnapshots(TravelEstimateData dto)
        {
            Dictionary<Int32, Double> result = new Dictionary<Int32, Double>();
            if (dto.DiscreteValues == null)
            {
                return result;
            }
            else
            {
                foreach (TravelDiscreteValueData data in dto.DiscreteValues)
                {
                    // Dictionary.Add throws ArgumentException on a repeated key, so two entries
                    // with the same Period make the whole call fail rather than letting one
                    // overwrite the other.
                    result.Add(data.Period, data.Value);
                }
            }
            return result;
        }

        /// <summary>
        /// Converts each expense through the public GetSnapshot overload, keeping source order; a
        /// null Expenses collection gives an empty list.
        /// </summary>
        private static IList<TravelEstimateExpenseSnapshot> GetTravelEstimateExpenseSnapshots(TravelEstimateData dto)
        {
            List<TravelEstimateExpenseSnapshot> result = new List<TravelEstimateExpenseSnapshot>();
            if (dto.Expenses == null)
            {
                return result;
            }
            else
            {
                foreach (TravelEstimateExpenseData data in dto.Expenses)
                {
                    TravelEstimateExpenseSnapshot snapshot = DataHelper.GetSnapshot(data);
                    result.Add(snapshot);
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the expense id, the three quantity and rate pairs and the fee field by field,
        /// with no arithmetic; a null source throws NullReferenceException when its first property
        /// is read.
        /// </summary>
        public static TravelEstimateExpenseSnapshot GetSnapshot(TravelEstimateExpenseData source)
        {
            return
                new TravelEstimateExpenseSnapshot
                {
                    ExpenseId = source.TravelExpenseId,
                    Quantity = source.Quantity,
                    Rate = source.Rate,
                    Rate2 = source.Rate2,
                    Quantity2 = source.Quantity2,
                    Rate3 = source.Rate3,
                    Quantity3 = source.Quantity3,
                    Fee = source.Fee
                };
        }

        /// <summary>
        /// Packs the estimate's three duration columns into a spread duration snapshot; note that
        /// DurationLength is stored in the property named Duration.
        /// </summary>
        private static SpreadSnapshot.DurationSnapshot GeTravelEstimateDurationSnapshot(TravelEstimateData dto)
        {
            return new SpreadSnapshot.DurationSnapshot
            {
                Constraint = dto.DurationConstraint,
                Offset = dto.DurationOffset,
                Duration = dto.DurationLength
            };
        }

        /// <summary>
        /// Copies id, name and description for each list value of a task custom field definition.
        /// ListValues must not be null: there is no empty fallback here, so foreach over a null
        /// collection throws NullReferenceException.
        /// </summary>
        private static IList<TaskCustomFieldDefinitionListValueSnapshot> GetTaskCustomFieldDefinitionListValueSnapshots(TaskCustomFieldDefinitionData dto)
        {
            List<TaskCustomFieldDefinitionListValueSnapshot> result = new List<TaskCustomFieldDefinitionListValueSnapshot>();
            foreach (TaskCustomFieldDefinitionListValueData data in dto.ListValues)
            {
                TaskCustomFieldDefinitionListValueSnapshot val = new TaskCustomFieldDefinitionListValueSnapshot
                {
                    Id = data.Id,
                    Name = data.Name,
                    Description = data.Description
                };
                result.Add(val);
            }
            return result;
        }

        /// <summary>
        /// Has the same shape as the travel estimate duration helper, but produces the task
        /// snapshot's nested duration type from the task record's duration columns.
        /// </summary>
        private static TaskSnapshot.DurationSnapshot GetTaskDurationSnapshot(TaskData dto)
        {
            return new TaskSnapshot.DurationSnapshot
            {
                Constraint = dto.DurationConstraint,
                Offset = dto.DurationOffset,
                Duration = dto.DurationLength
            };
        }

        /// <summary>
        /// Maps each stored value to its definition id, chosen list value id and date, in source
        /// order; a null TaskCustomFieldValues collection gives an empty list.
        /// </summary>
        private static IList<TaskCustomFieldValueSnapshot> GetTaskCustomFieldValueSnapshots(TaskData dto)
        {
            List<TaskCustomFieldValueSnapshot> result = new List<TaskCustomFieldValueSnapshot>();
            if (dto.TaskCustomFieldValues == null)
            {
                return result;
            }
            else
            {
                foreach (TaskCustomFieldValueData valueData in dto.TaskCustomFieldValues)
                {
                    TaskCustomFieldValueSnapshot snap = new TaskCustomFieldValueSnapshot
                    {
                        Definition = valueData.TaskCustomFieldDefinitionId,
                        ListValue = valueData.TaskCustomFieldDefinitionListValueId,
                        Date = valueData.Date
                    };
                    result.Add(snap);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one follower snapshot per follower of a system activity feed. Each name is
        /// awaited from resolveUser before the next follower is read, so lookups run one after
        /// another and array slots follow the collection's enumeration order. Followers must not be
        /// null, and if any lookup throws, the returned task faults and no partial array is
        /// returned.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> GetSystemActivityFollowers(SystemActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            ActivityFeedSnapshot.FollowerSnapshot[] followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            for (Int32 index = 0; index < dto.Followers.Count; index++)
            {
                var follow = dto.Followers.ElementAt(index);
                followers[index] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follow.FollowerId,
                    Name = await resolveUser(follow.FollowerId)
                };
            }
            return followers;
        }

        /// <summary>
        /// Converts a system comment's replies into an array; a null Replies collection gives an
        /// empty array. Unlike the follower helpers, the collaborator name comes from the stored
        /// reply itself rather than from a lookup.
        /// </summary>
        private static ReplySnapshot[] GetReplies(SystemCommentData dto)
        {
            if (dto.Replies == null)
            {
                return new ReplySnapshot[0];
            }
            else
            {
                ReplySnapshot[] replies = new ReplySnapshot[dto.Replies.Count];
                // The array is sized from Replies.Count and filled by a manual counter, so slot
                // order matches foreach order.
                Int32 index = 0;
                foreach (SystemReplyData reply in dto.Replies)
                {
                    replies[index] = new ReplySnapshot
                    {
                        Id = reply.Id,
                        Collaborator = new ReplySnapshot.CollaboratorSnapshot
                        {
                            Id = reply.CollaboratorId,
                            Name = reply.CollaboratorName
                        },
                        Content = reply.Content,
                        Timestamp = DataHelper.DeserializeZoneTimestamp(reply.Timestamp)
                    };
                    ++index;
                }
                return replies;
            }
        }

        /// <summary>
        /// Works like the system feed follower helper, but for a proposal activity feed: it
        /// resolves names one at a time through resolveUser and requires Followers to be non-null.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> GetProposalActivityFollowers(ProposalActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            ActivityFeedSnapshot.FollowerSnapshot[] followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            for (Int32 index = 0; index < dto.Followers.Count; index++)
            {
                var follow = dto.Followers.ElementAt(index);
                followers[index] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follow.FollowerId,
                    Name = await resolveUser(follow.FollowerId)
                };
            }
            return followers;
        }

        /// <summary>
        /// Reply conversion for proposal comments, mirroring the system comment overload: a null
        /// Replies collection gives an empty array, and collaborator names are taken as stored.
        /// </summary>
        private static ReplySnapshot[] GetReplies(ProposalCommentData dto)
        {
            if (dto.Replies == null)
            {
                return new ReplySnapshot[0];
            }
            else
            {
                ReplySnapshot[] replies = new ReplySnapshot[dto.Replies.Count];
                Int32 index = 0;
                foreach (ProposalReplyData reply in dto.Replies)
                {
                    replies[index] = new ReplySnapshot
                    {
                        Id = reply.Id,
                        Collaborator = new ReplySnapshot.CollaboratorSnapshot
                        {
                            Id = reply.CollaboratorId,
                            Name = reply.CollaboratorName
                        },
                        Content = reply.Content,
                        Timestamp = DataHelper.DeserializeZoneTimestamp(reply.Timestamp)
                    };
                    ++index;
                }
                return replies;
            }
        }

        /// <summary>
        /// Follower conversion for a breakdown structure activity feed, using the same sequential
        /// name resolution and non-null Followers requirement as the other feed variants.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> GetPBSActivityFollowers(ProposalBreakdownStructureActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            ActivityFeedSnapshot.FollowerSnapshot[] followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            for (Int32 index = 0; index < dto.Followers.Count; index++)
            {
                var follow = dto.Followers.ElementAt(index);
                followers[index] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follow.FollowerId,
                    Name = await resolveUser(follow.FollowerId)
                };
            }
            return followers;
        }

        /// <summary>
        /// Reply conversion for breakdown structure comments; a null Replies collection gives an
        /// empty array, and otherwise there is one snapshot per reply, in order.
        /// </summary>
        private static ReplySnapshot[] GetReplies(ProposalBreakdownStructureCommentData dto)
        {
            if (dto.Replies == null)
            {
                return new ReplySnapshot[0];
            }
            else
            {
                ReplySnapshot[] replies = new ReplySnapshot[dto.Replies.Count];
                Int32 index = 0;
                foreach (ProposalBreakdownStructureReplyData reply in dto.Replies)
                {
                    replies[index] = new ReplySnapshot
                    {
                        Id = reply.Id,
                        Collaborator = new ReplySnapshot.CollaboratorSnapshot
                        {
                            Id = reply.CollaboratorId,
                            Name = reply.CollaboratorName
                        },
                        Content = reply.Content,
                        Timestamp = DataHelper.DeserializeZoneTimestamp(reply.Timestamp)
                    };
                    ++index;
                }
                return replies;
            }
        }

        /// <summary>
        /// Follower conversion for a task activity feed; only this variant carries the Async
        /// suffix, and its behaviour matches the other follower helpers.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> GetTaskActivityFollowersAsync(TaskActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            ActivityFeedSnapshot.FollowerSnapshot[] followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            for (Int32 index = 0; index < dto.Followers.Count; index++)
            {
                var follow = dto.Followers.ElementAt(index);
                followers[index] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follow.FollowerId,
                    Name = await resolveUser(follow.FollowerId)
                };
            }
            return followers;
        }

        /// <summary>
        /// Reply conversion for task comments; it behaves the same as the other GetReplies
        /// overloads.
        /// </summary>
        private static ReplySnapshot[] GetReplies(TaskCommentData dto)
        {
            if (dto.Replies == null)
            {
                return new ReplySnapshot[0];
            }
            else
            {
                ReplySnapshot[] replies = new ReplySnapshot[dto.Replies.Count];
                Int32 index = 0;
                foreach (TaskReplyData reply in dto.Replies)
                {
                    replies[index] = new ReplySnapshot
                    {
                        Id = reply.Id,
                        Collaborator = new ReplySnapshot.CollaboratorSnapshot
                        {
                            Id = reply.CollaboratorId,
                            Name = reply.CollaboratorName
                        },
                        Content = reply.Content,
                        Timestamp = DataHelper.DeserializeZoneTimestamp(reply.Timestamp)
                    };
                    ++index;
                }
                return replies;
            }
        }

        /// <summary>
        /// Turns a role's permission records into feature and permission-set pairs, one slot per
        /// record in enumeration order; a null Permissions collection gives an empty array.
        /// </summary>
        private static SecurityRoleSnapshot.PermissionInfoSnapshot[] GetSecurityPermissions(SecurityRoleData dto)
        {
            if (dto.Permissions == null)
            {
                return new SecurityRoleSnapshot.PermissionInfoSnapshot[0];
            }
            else
            {
                SecurityRoleSnapshot.PermissionInfoSnapshot[] permissions = new SecurityRoleSnapshot.PermissionInfoSnapshot[dto.Permissions.Count];
                Int32 index = 0;
                foreach (SecurityRolePermissionData permission in dto.Permissions)
                {
                    permissions[index] = new SecurityRoleSnapshot.PermissionInfoSnapshot
                    {
                        Feature = permission.Feature,
                        PermissionSet = permission.PermissionSet
                    };
                    ++index;
                }
                return permissions;
            }
        }

        /// <summary>
        /// Decodes a system-level event. The raw Data string and its DataType go through
        /// DataUpgradeHelper.Upgrade first, and the string it returns, not dto.Data, is what gets
        /// deserialized.
        /// </summary>
        public static IEventData DeserializeEventData(SystemEventInfoData dto)
        {
            String decodedData = DataUpgradeHelper.Upgrade(dto.DataType, dto.Data);

            IEventData eventData;
            // The switch uses the same DataType that was passed to Upgrade, so the upgraded
            // payload and the target class are chosen from one value.
            switch (dto.DataType)
            {
                // This overload accepts system comment, reply and follower events plus six
                // proposal lifecycle events. A type such as ProposalRenamed is accepted by the
                // proposal overload but throws here.
                case EventType.SystemCommentCreated: eventData = DataHelper.DeserializeJSONToData<SystemCommentCreatedData>(decodedData); break;
                case EventType.SystemCommentDeleted: eventData = DataHelper.DeserializeJSONToData<SystemCommentDeletedData>(decodedData); break;
                case EventType.SystemReplyAdded: eventData = DataHelper.DeserializeJSONToData<SystemReplyAddedData>(decodedData); break;
                case EventType.SystemReplyRemoved: eventData = DataHelper.DeserializeJSONToData<SystemReplyRemovedData>(decodedData); break;
                case EventType.SystemFollowerAdded: eventData = DataHelper.DeserializeJSONToData<SystemFollowerAddedData>(decodedData); break;
                case EventType.SystemFollowerRemoved: eventData = DataHelper.DeserializeJSONToData<SystemFollowerRemovedData>(decodedData); break;
                case EventType.ProposalCreated: eventData = DataHelper.DeserializeJSONToData<ProposalCreatedData>(decodedData); break;
                case EventType.ProposalImported: eventData = DataHelper.DeserializeJSONToData<ProposalImportedData>(decodedData); break;
                case EventType.ProposalRestored: eventData = DataHelper.DeserializeJSONToData<ProposalRestoredData>(decodedData); break;
                case EventType.ProposalDeleted: eventData = DataHelper.DeserializeJSONToData<ProposalDeletedData>(decodedData); break;
                case EventType.ProposalSubmitted: eventData = DataHelper.DeserializeJSONToData<ProposalSubmittedData>(decodedData); break;
                case EventType.ProposalCopied: eventData = DataHelper.DeserializeJSONToData<ProposalCopiedData>(decodedData); break;

                // Any event type without a case, including one newly added to EventType but not
                // listed here, throws InvalidOperationException with the type name in the message.
                default:
                    throw new InvalidOperationException("Invalid Event Type: " + dto.DataType.ToString());
            }
            return eventData;
        }
        /// <summary>
        /// Decodes a proposal-level event with the same upgrade-then-deserialize steps as the
        /// system overload. It accepts a wider set of types: proposal comment, reply and follower
        /// events, proposal lifecycle and change events, breakdown structure events and workflow
        /// events. It does not accept the System-prefixed collaboration events.
        /// </summary>
        public static IEventData DeserializeEventData(ProposalEventInfoData dto)
        {
            // Upgrade receives the event type together with the stored string, so the payload is
            // passed through Upgrade according to its type before deserialization.
            String decodedData = DataUpgradeHelper.Upgrade(dto.DataType, dto.Data);

            IEventData eventData;
            switch (dto.DataType)
            {
                case EventType.ProposalCommentCreated: eventData = DataHelper.DeserializeJSONToData<ProposalCommentCreatedData>(decodedData); break;
                case EventType.ProposalCommentDeleted: eventData = DataHelper.DeserializeJSONToData<ProposalCommentDeletedData>(decodedData); break;
                case EventType.ProposalReplyAdded: eventData = DataHelper.DeserializeJSONToData<ProposalReplyAddedData>(decodedData); break;
                case EventType.ProposalReplyRemoved: eventData = DataHelper.DeserializeJSONToData<ProposalReplyRemovedData>(decodedData); break;
                case EventType.ProposalFollowerAdded: eventData = DataHelper.DeserializeJSONToData<ProposalFollowerAddedData>(decodedData); break;
                case EventType.ProposalFollowerRemoved: eventData = DataHelper.DeserializeJSONToData<ProposalFollowerRemovedData>(decodedData); break;
                case EventType.ProposalCreated: eventData = DataHelper.DeserializeJSONToData<ProposalCreatedData>(decodedData); break;
                case EventType.ProposalImported: eventData = DataHelper.DeserializeJSONToData<ProposalImportedData>(decodedData); break;
                case EventType.ProposalRestored: eventData = DataHelper.DeserializeJSONToData<ProposalRestoredData>(decodedData); break;
                case EventType.ProposalDeleted: eventData = DataHelper.DeserializeJSONToData<ProposalDeletedData>(decodedData); break;
                case EventType.ProposalSubmitted: eventData = DataHelper.DeserializeJSONToData<ProposalSubmittedData>(decodedData); break;
                case EventType.ProposalRenamed: eventData = DataHelper.DeserializeJSONToData<ProposalRenamedData>(decodedData); break;
                case EventType.ProposalPeriodChanged: eventData = DataHelper.DeserializeJSONToData<ProposalPeriodChangedData>(decodedData); break;
                case EventType.ProposalDurationChanged: eventData = DataHelper.DeserializeJSONToData<ProposalDurationChangedData>(decodedData); break;
                case EventType.ProposalUpdated: eventData = DataHelper.DeserializeJSONToData<ProposalUpdatedData>(decodedData); break;
                case EventType.ProposalImportCompleted: eventData = DataHelper.DeserializeJSONToData<ProposalImportCompletedData>(decodedData); break;
                case EventType.ProposalFlexShiftCompleted: eventData = DataHelper.DeserializeJSONToData<ProposalFlexShiftCompletedData>(decodedData); break;
                case EventType.ProposalResourceChangesCompleted: eventData = DataHelper.DeserializeJSONToData<ProposalResourceChangesCompletedData>(decodedData); break;
                case EventType.ProposalStatusChanged: eventData = DataHelper.DeserializeJSONToData<ProposalStatusChangedData>(decodedData); break;
                case EventType.ProposalBreakdownStructureCreated: eventData = DataHelper.DeserializeJSONToData<ProposalBreakdownStructureCreatedData>(decodedData); break;
                case EventType.ProposalBreakdownStructureDeleted: eventData = DataHelper.DeserializeJSONToData<ProposalBreakdownStructureDeletedData>(decodedData); break;
                case EventType.ProposalBreakdownStructureImported: eventData = DataHelper.DeserializeJSONToData<ProposalBreakdownStructureImportedData>(decodedData); break;
                case EventType.ProposalBreakdownStructureCopied: eventData = DataHelper.DeserializeJSONToData<ProposalBreakdownStructureCopiedData>(decodedData); break;
                case EventType.ProposalCopied: eventData = DataHelper.DeserializeJSONToData<ProposalCopiedData>(decodedData); break;
                case EventType.FullProposalImportCompleted: eventData = DataHelper.DeserializeJSONToData<FullProposalImportCompletedData>(decodedData); break;
                case EventType.ProposalLockStatusUpdated: eventData = DataHelper.DeserializeJSONToData<ProposalLockStatusUpdatedData>(decodedData); break;
                // The event type and the data class have different names here (TimescaleChanged
                // and TimescaleUpdatedData); the pairing comes from this case, not from matching
                // names.
                case EventType.ProposalTimescaleChanged: eventData = DataHelper.DeserializeJSONToData<ProposalTimescaleUpdatedData>(decodedData); break;
                case EventType.WorkflowDisabled: eventData = DataHelper.DeserializeJSONToData<WorkflowDisabledData>(decodedData); break;
                case EventType.WorkflowStepRenamed: eventData = DataHelper.DeserializeJSONToData<WorkflowStepRenamedData>(decodedData); break;

                // Unlisted types fail in the same way as in the system overload, so a new proposal
                // event type needs its own case here before stored events of that type can be
                // read.
                default:
                    throw new InvalidOperationException("Invalid Event Type: " + dto.DataType.ToString());
            }
            return eventData;
        }
    }
}
