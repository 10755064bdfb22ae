/*
 * Copies domain snapshots onto Entity Framework data-model entities, one `Map` overload per pair
 * of target entity type and snapshot type, resolved by the static types of the arguments. Most
 * overloads assign scalar columns unconditionally, flatten nested snapshot objects such as
 * durations, spreads and resource identities into separate foreign-key and value columns, and cast
 * enums to `byte`. Child collections are handed to `Merge…` helpers of the same class, which
 * receive the entity and the snapshot (or its parts) after the parent's own columns are set. A few
 * overloads compare before writing, so values that already match leave the entity untouched.
 * Timestamps, event payloads and report settings are stored as JSON text produced by the
 * `Serialize…ToJSON` helpers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        /// <summary>
        /// Proposal breakdown structure row: copies identity, the parent and owning proposal
        /// references, and the flag saying whether the node supports estimates. `ParentId` and
        /// `ProposalDataId` take the snapshot's references directly, so the entity's foreign keys
        /// match the snapshot's ids.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.ProposalBreakdownStructureData dto, Data.Proposal.ProposalBreakdownStructureSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ParentId = snapshot.Parent;
            dto.ProposalDataId = snapshot.Proposal;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;
            dto.SupportEstimates = snapshot.SupportsEstimates;
        }

        /// <summary>
        /// Content entry for a PBS node. The `Type` enum is stored as its numeric value through a
        /// `byte` cast, so its members must stay within 0–255 to round-trip.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.PBSContentData target, Data.Proposal.PBSContentSnapshot source)
        {
            target.Id = source.Id;
            target.PBSDataId = source.PBS;
            target.Type = (byte)source.Type;
            target.Size = source.Size;
        }

        /// <summary>
        /// Attachment content differs from plain content only by also copying the `FileName`.
        /// `Type` is narrowed to `byte` in the same way.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.PBSAttachmentContentData target, Data.Proposal.PBSAttachmentContentSnapshot source)
        {
            target.Id = source.Id;
            target.PBSDataId = source.PBS;
            target.Type = (byte)source.Type;
            target.FileName = source.FileName;
            target.Size = source.Size;
        }

        /// <summary>
        /// Task row: the snapshot's `Duration` object is flattened into three columns (`Offset`,
        /// `Length` from `Duration.Duration`, and `Constraint`). Custom field values are then
        /// reconciled by `MergeTaskCustomFieldValuesData`, which receives the whole snapshot.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.TaskData dto, Data.Proposal.TaskSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalBreakdownStructureId = snapshot.ProposalBreakdownStructure;
            dto.Name = snapshot.Name;
            dto.Description = snapshot.Description;
            dto.DurationOffset = snapshot.Duration.Offset;
            dto.DurationLength = snapshot.Duration.Duration;
            dto.DurationConstraint = snapshot.Duration.Constraint;
            dto.Quantity = snapshot.Quantity;
            dto.Fee = snapshot.Fee;
            MergeTaskCustomFieldValuesData(dto, snapshot);
        }

        /// <summary>
        /// Each of the three properties is written only when it differs from the snapshot. This
        /// includes `Id`, so an entity can be re-keyed here while equal values are left as they
        /// are.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.LocalResourceCustomFieldValueData target, Data.Proposal.LocalResourceCustomFieldValueSnapshot source)
        {
            if (target.Id != source.Id)
            {
                target.Id = source.Id;
            }
            if (target.Name != source.Name)
            {
                target.Name = source.Name;
            }
            if (target.Description != source.Description)
            {
                target.Description = source.Description;
            }
        }

        /// <summary>
        /// Resource alias row: the `ResourceIdentity` parts become separate foreign keys. The
        /// resource id is read through `.Value`, while pool, rate band and accounting calendar use
        /// `.Id` directly. Resource field selections and local custom field selections are
        /// reconciled afterwards by the two merge helpers.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.ResourceAliasData dto, Data.Proposal.ResourceAliasSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalBreakdownStructureId = snapshot.ProposalBreakdownStructure;
            dto.Name = snapshot.Name;
            dto.Timestamp = snapshot.Timestamp;
            dto.Type = (byte)snapshot.Type;
            dto.ResourceId = snapshot.ResourceIdentity.Resource.Id.Value;
            dto.IndirectPoolId = snapshot.ResourceIdentity.IndirectPool.Id;
            dto.RateBandId = snapshot.ResourceIdentity.RateBand.Id;
            dto.AccountingCalendarId = snapshot.ResourceIdentity.AccountingCalendar.Id;
            MergeResourceFields(dto, snapshot);
            MergeLocalResourceCustomFields(dto, snapshot);
        }

        /// <summary>
        /// One resource-field selection of an alias, stored as a pair: the field definition id and
        /// the id of the chosen value.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.AliasResourceFieldInfoData data, Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot)
        {
            data.ResourceFieldId = snapshot.Definition;
            data.ResourceFieldValueId = snapshot.Value;
        }

        /// <summary>
        /// One local custom field selection of an alias, stored as a pair: the definition id and
        /// the chosen value id.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.AliasLocalResourceCustomFieldInfoData data, Data.Proposal.ResourceIdentitySnapshot.LocalResourceFieldSnapshot snapshot)
        {
            data.LocalResourceCustomFieldId = snapshot.Definition;
            data.LocalResourceCustomFieldValueId = snapshot.Value;
        }

        /// <summary>
        /// Per-period value of a resource estimate. The dictionary key is the period and the
        /// entry's value is the amount; for example, the entry {3, 12.5} gives `Period` 3 and
        /// `Value` 12.5.
        /// </summary>
        private static void Map(DiscreteValueData target, KeyValuePair<int, double> source)
        {
            target.Period = source.Key;
            target.Value = source.Value;
        }

        /// <summary>
        /// Resource estimate row: links the alias and the task, then flattens `Spread` into curve
        /// id, method (as `byte`), amount and the spread's duration triple. The per-period values
        /// are merged with the estimate id passed alongside, so each new row can be tied to this
        /// estimate.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.ResourceEstimateData dto, Data.Proposal.ResourceEstimateSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ResourceAliasId = snapshot.Alias;
            dto.TaskId = snapshot.Task;
            dto.EquivalentHeads = snapshot.EquivalentHeads;
            dto.Fee = snapshot.Fee;
            dto.CurveId = snapshot.Spread.Curve.Id;
            dto.SpreadMethod = (byte)snapshot.Spread.Method;
            dto.SpreadAmount = snapshot.Spread.Amount;
            dto.DurationOffset = snapshot.Spread.Duration.Offset;
            dto.DurationLength = snapshot.Spread.Duration.Duration;
            dto.DurationConstraint = snapshot.Spread.Duration.Constraint;
            MergeDiscreteValues(dto, snapshot.DiscreteValues, snapshot.Id);
        }

        /// <summary>
        /// Travel row: resolves the same identity parts as an alias but from `Identity`, without an
        /// accounting calendar, and adds the destination id read through `.Value`. Resource fields,
        /// local custom fields and expenses are then merged, in that order.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.TravelData dto, Data.Proposal.TravelSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.ProposalBreakdownStructureId = snapshot.ProposalBreakdownStructure;
            dto.Name = snapshot.Name;
            dto.Timestamp = snapshot.Timestamp;
            dto.ResourceId = snapshot.Identity.Resource.Id.Value;
            dto.IndirectPoolId = snapshot.Identity.IndirectPool.Id;
            dto.RateBandId = snapshot.Identity.RateBand.Id;
            dto.DestinationId = snapshot.Destination.Id.Value;
            MergeResourceFields(dto, snapshot);
            MergeLocalResourceCustomFields(dto, snapshot);
            MergeExpenses(dto, snapshot);
        }

        /// <summary>
        /// Travel estimate row: stores days and people alongside the same spread flattening used
        /// for resource estimates. Expenses are merged with both the estimate id and the travel id,
        /// so each expense row can reference both parents.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.TravelEstimateData dto, Data.Proposal.TravelEstimateSnapshot snapshot)
        {
            dto.Id = snapshot.Id;
            dto.TravelId = snapshot.Travel;
            dto.TaskId = snapshot.Task;
            dto.Days = snapshot.Days;
            dto.People = snapshot.People;
            dto.Fee = snapshot.Fee;
            dto.CurveId = snapshot.Spread.Curve.Id;
            dto.SpreadMethod = (byte)snapshot.Spread.Method;
            dto.SpreadAmount = snapshot.Spread.Amount;
            dto.DurationOffset = snapshot.Spread.Duration.Offset;
            dto.DurationLength = snapshot.Spread.Duration.Duration;
            dto.DurationConstraint = snapshot.Spread.Duration.Constraint;
            MergeTravelDiscreteValues(dto, snapshot.DiscreteValues, snapshot.Id);
            MergeTravelEstimateExpenses(dto, snapshot.Expenses, snapshot.Id, snapshot.Travel);
        }

        /// <summary>
        /// Per-period value of a travel estimate, mapped exactly like the resource-estimate
        /// version: the key becomes `Period` and the value becomes `Value`.
        /// </summary>
        private static void Map(TravelDiscreteValueData data, KeyValuePair<int, double> snapshot)
        {
            data.Period = snapshot.Key;
            data.Value = snapshot.Value;
        }

        /// <summary>
        /// Copies the three quantity/rate pairs and the fee of one expense line, and stores
        /// `ExpenseId` as `TravelExpenseId`. Neither an `Id` nor a travel-estimate key is assigned
        /// in this overload.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.TravelEstimateExpenseData target, Data.Proposal.TravelEstimateExpenseSnapshot source)
        {
            target.Quantity = source.Quantity;
            target.Rate = source.Rate;
            target.Rate2 = source.Rate2;
            target.Quantity2 = source.Quantity2;
            target.Rate3 = source.Rate3;
            target.Quantity3 = source.Quantity3;
            target.TravelExpenseId = source.ExpenseId;
            target.Fee = source.Fee;
        }

        /// <summary>
        /// Resource-field selection belonging to a travel; stores the definition id and the chosen
        /// value id.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.TravelResourceFieldInfoData data, Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot)
        {
            data.ResourceFieldId = snapshot.Definition;
            data.ResourceFieldValueId = snapshot.Value;
        }

        /// <summary>
        /// Local custom field selection belonging to a travel; stores the definition id and the
        /// chosen value id.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.TravelLocalResourceCustomFieldInfoData data, Data.Proposal.ResourceIdentitySnapshot.LocalResourceFieldSnapshot snapshot)
        {
            data.LocalResourceCustomFieldId = snapshot.Definition;
            data.LocalResourceCustomFieldValueId = snapshot.Value;
        }

        /// <summary>
        /// Expense attached to a travel, with its own resource identity. Unlike the travel row, the
        /// resource id is taken as `Resource.Id` without `.Value`. The expense's own field and
        /// custom-field selections are merged afterwards.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.TravelExpenseData target, Data.Proposal.TravelExpenseSnapshot source)
        {
            target.TravelExpenseId = source.ExpenseId;
            target.ResourceId = source.Identity.Resource.Id;
            target.IndirectPoolId = source.Identity.IndirectPool.Id;
            target.RateBandId = source.Identity.RateBand.Id;
            MergeTravelExpenseResourceFields(target, source);
            MergeTravelExpenseLocalResourceCustomFields(target, source);
        }

        /// <summary>
        /// Resource-field selection of a travel expense, stored as a definition id and a value id.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.TravelExpenseResourceFieldInfoData data, Data.Proposal.ResourceIdentitySnapshot.ResourceFieldSnapshot snapshot)
        {
            data.ResourceFieldId = snapshot.Definition;
            data.ResourceFieldValueId = snapshot.Value;
        }

        /// <summary>
        /// Local custom field selection of a travel expense, stored as a definition id and a value
        /// id.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.TravelExpenseLocalResourceCustomFieldInfoData data, Data.Proposal.ResourceIdentitySnapshot.LocalResourceFieldSnapshot snapshot)
        {
            data.LocalResourceCustomFieldId = snapshot.Definition;
            data.LocalResourceCustomFieldValueId = snapshot.Value;
        }

        /// <summary>
        /// Only the date and the list-value reference of a task custom field value are copied, and
        /// each is written only when it differs. The row's keys are left as they are.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.TaskCustomFieldValueData target, Data.Proposal.TaskCustomFieldValueSnapshot source)
        {
            if (target.Date != source.Date)
            {
                target.Date = source.Date;
            }
            if (target.TaskCustomFieldDefinitionListValueId != source.ListValue)
            {

                target.TaskCustomFieldDefinitionListValueId = source.ListValue;
            }
        }

        /// <summary>
        /// Tag link of a PBS node. `TagId` is written only when it differs from the snapshot's tag;
        /// the next three overloads repeat this pattern for other owners.
        /// </summary>
        private static void Map(PBSTagInfoData target, Data.AccessTags.TagInfoSnapshot source)
        {
            if (target.TagId!=source.Tag)
            {
                target.TagId = source.Tag;
            }
        }

        /// <summary>
        /// Tag link of a task. `TagId` is written only when it changed.
        /// </summary>
        private static void Map(TaskTagInfoData target, Data.AccessTags.TagInfoSnapshot source)
        {
            if (target.TagId!=source.Tag)
            {
                target.TagId = source.Tag;
            }
        }

        /// <summary>
        /// Tag link of a proposal. `TagId` is written only when it changed.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.ProposalTagInfoData target, Data.AccessTags.TagInfoSnapshot source)
        {
            if (target.TagId!=source.Tag)
            {
                target.TagId = source.Tag;
            }
        }

        /// <summary>
        /// Tag link of a user. `TagId` is written only when it changed.
        /// </summary>
        private static void Map(Estimator.Persistence.EF.DataModel.UserTagInfoData target, Data.AccessTags.TagInfoSnapshot source)
        {
            if (target.TagId!=source.Tag)
            {
                target.TagId = source.Tag;
            }
        }

        /// <summary>
        /// User row: copies the `Password` and `Salt` values exactly as the snapshot holds them,
        /// with no transformation here. `LoginType` is stored as its `byte` value.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.UserData target, Data.UserManagement.UserSnapshot source)
        {
            target.Id = source.Id;
            target.Email = source.Email;
            target.Name = source.Name;
            target.Password = source.Password;
            target.Salt = source.Salt;
            target.LastLogin = source.LastLogin;
            target.LoginCount = source.LoginCount;
            target.Disabled = source.Disabled;
            target.LoginType = (byte)source.LoginType;
            target.ExternalId = source.ExternalId;
            target.SecurityRoleId = source.SecurityRoleId;
        }

        /// <summary>
        /// System-level activity feed: stores the id and source, then reconciles the follower rows
        /// from the snapshot.
        /// </summary>
        public static void Map(SystemActivityFeedData target, Data.Collaboration.SystemActivitySnapshot source)
        {
            target.Id = source.Id;
            target.Source = source.Source;
            MergeSystemFollowers(target, source);
        }

        /// <summary>
        /// The follower row takes its activity key from the `activity` argument, not from the
        /// follower snapshot, so callers must pass the feed that owns the follower.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.SystemFollowerData target,
            Estimator.Data.Collaboration.SystemActivitySnapshot activity,
            Estimator.Data.Collaboration.ActivityFeedSnapshot.FollowerSnapshot source
        )
        {
            target.SystemActivityId = activity.Id;
            target.FollowerId = source.Id;
        }

        /// <summary>
        /// System comment: collaborator id and name are both copied onto the row. The zoned
        /// timestamp is stored as a JSON string, and replies are merged using this comment
        /// snapshot.
        /// </summary>
        public static void Map(SystemCommentData target, Data.Collaboration.CommentSnapshot source)
        {
            target.Id = source.Id;
            target.SystemActivityId = source.ActivityFeed;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
            MergeSystemReplies(target, source);
        }

        /// <summary>
        /// System reply: `CommentId` comes from the `comment` argument, so the reply's parent is
        /// whatever comment the caller supplies.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.SystemReplyData target,
            Estimator.Data.Collaboration.CommentSnapshot comment,
            Estimator.Data.Collaboration.ReplySnapshot source
        )
        {
            target.Id = source.Id;
            target.CommentId = comment.Id;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// System event: `Data.Type` and `Data.Version` are kept in their own columns next to the
        /// JSON payload. `SerializeEventDataToJSON` is given the whole event snapshot rather than
        /// only `Data`.
        /// </summary>
        public static void Map(SystemEventInfoData target, Data.Collaboration.EventInfoSnapshot source)
        {
            target.Id = source.Id;
            target.SystemActivityId = source.ActivityFeed;
            target.UserId = source.User;
            target.UserName = source.UserName;
            target.DataType = source.Data.Type;
            target.Version = source.Data.Version;
            target.Data = DataHelper.SerializeEventDataToJSON(source);
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// Extension form: the feed's `Source` becomes `ProposalId`, and the proposal followers are
        /// then reconciled.
        /// </summary>
        public static void Map(this Estimator.Persistence.EF.DataModel.ProposalActivityFeedData target, Data.Collaboration.ProposalActivitySnapshot source)
        {
            target.Id = source.Id;
            target.ProposalId = source.Source;
            MergeProposalFollowers(target, source);
        }

        /// <summary>
        /// Proposal follower row, keyed by the activity id from the `activity` argument and the
        /// follower's id.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.ProposalFollowerData target,
            Estimator.Data.Collaboration.ProposalActivitySnapshot activity,
            Estimator.Data.Collaboration.ActivityFeedSnapshot.FollowerSnapshot source
        )
        {
            target.ProposalActivityId = activity.Id;
            target.FollowerId = source.Id;
        }

        /// <summary>
        /// Extension form of the comment mapping for proposal feeds; the same columns as the system
        /// comment, with `ProposalActivityId` taken from `ActivityFeed`.
        /// </summary>
        public static void Map(this ProposalCommentData target, Data.Collaboration.CommentSnapshot source)
        {
            target.Id = source.Id;
            target.ProposalActivityId = source.ActivityFeed;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
            MergeProposalReplies(target, source);
        }

        /// <summary>
        /// Proposal reply, parented by the id of the `comment` argument; the timestamp is
        /// serialized to JSON.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.ProposalReplyData target,
            Estimator.Data.Collaboration.CommentSnapshot comment,
            Estimator.Data.Collaboration.ReplySnapshot source
        )
        {
            target.Id = source.Id;
            target.CommentId = comment.Id;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// Proposal event, mapped like the system event but linked through `ProposalActivityId`.
        /// </summary>
        public static void Map(ProposalEventInfoData target, Data.Collaboration.EventInfoSnapshot source)
        {
            target.Id = source.Id;
            target.ProposalActivityId = source.ActivityFeed;
            target.UserId = source.User;
            target.UserName = source.UserName;
            target.DataType = source.Data.Type;
            target.Version = source.Data.Version;
            target.Data = DataHelper.SerializeEventDataToJSON(source);
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// PBS activity feed: `Source` becomes `PBSId`, then the PBS followers are merged.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.ProposalBreakdownStructureActivityFeedData target, Data.Collaboration.ProposalBreakdownStructureActivitySnapshot source)
        {
            target.Id = source.Id;
            target.PBSId = source.Source;
            MergePBSFollowers(target, source);
        }

        /// <summary>
        /// PBS follower row, keyed by the `activity` argument's id and the follower's id.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.ProposalBreakdownStructureFollowerData target,
            Estimator.Data.Collaboration.ProposalBreakdownStructureActivitySnapshot activity,
            Estimator.Data.Collaboration.ActivityFeedSnapshot.FollowerSnapshot source
        )
        {
            target.PBSActivityId = activity.Id;
            target.FollowerId = source.Id;
        }

        /// <summary>
        /// Extension form for PBS comments; the feed reference goes to `PBSActivityId`, and the
        /// replies are merged afterwards.
        /// </summary>
        public static void Map(this ProposalBreakdownStructureCommentData target, Data.Collaboration.CommentSnapshot source)
        {
            target.Id = source.Id;
            target.PBSActivityId = source.ActivityFeed;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
            MergePBSReplies(target, source);
        }

        /// <summary>
        /// PBS reply, parented by the `comment` argument's id.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.ProposalBreakdownStructureReplyData target,
            Estimator.Data.Collaboration.CommentSnapshot comment,
            Estimator.Data.Collaboration.ReplySnapshot source
        )
        {
            target.Id = source.Id;
            target.CommentId = comment.Id;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// PBS event, linked through `PBSActivityId`; the type and version columns sit beside the
        /// serialized payload.
        /// </summary>
        public static void Map(ProposalBreakdownStructureEventInfoData target, Data.Collaboration.EventInfoSnapshot source)
        {
            target.Id = source.Id;
            target.PBSActivityId = source.ActivityFeed;
            target.UserId = source.User;
            target.UserName = source.UserName;
            target.DataType = source.Data.Type;
            target.Version = source.Data.Version;
            target.Data = DataHelper.SerializeEventDataToJSON(source);
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// Company settings: the snapshot's `Name` maps to the `CompanyName` column.
        /// </summary>
        public static void Map(
         CompanyData target,
         Estimator.Data.SystemSettings.CompanyDataSnapshot source
     )
        {
            target.Id = source.Id;
            target.CompanyName = source.Name;
        }

        /// <summary>
        /// Report defaults keep the whole settings object as a single JSON text column.
        /// </summary>
        public static void Map(
         ReportDefaultsData target,
         Estimator.Data.SystemSettings.ReportDefaultsSnapshot source
     )
        {
            target.Id = source.Id;
            target.Settings = DataHelper.SerializeDataToJSON(source.Settings);
        }

        /// <summary>
        /// Task activity feed: `Source` becomes `TaskId`, then the followers are merged.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.TaskActivityFeedData target, Data.Collaboration.TaskActivitySnapshot source)
        {
            target.Id = source.Id;
            target.TaskId = source.Source;
            MergeTaskFollowers(target, source);
        }

        /// <summary>
        /// Task follower row, keyed by the `activity` argument's id and the follower's id.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.TaskFollowerData target,
            Estimator.Data.Collaboration.TaskActivitySnapshot activity,
            Estimator.Data.Collaboration.ActivityFeedSnapshot.FollowerSnapshot source
        )
        {
            target.TaskActivityId = activity.Id;
            target.FollowerId = source.Id;
        }

        /// <summary>
        /// Task reply, parented by the `comment` argument's id; the timestamp is stored as JSON.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.TaskReplyData target,
            Estimator.Data.Collaboration.CommentSnapshot comment,
            Estimator.Data.Collaboration.ReplySnapshot source
        )
        {
            target.Id = source.Id;
            target.CommentId = comment.Id;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// Task comment, linked through `TaskActivityId` from `ActivityFeed`; unlike the proposal
        /// and PBS versions, it is not an extension method.
        /// </summary>
        public static void Map(TaskCommentData target, Data.Collaboration.CommentSnapshot source)
        {
            target.Id = source.Id;
            target.TaskActivityId = source.ActivityFeed;
            target.CollaboratorId = source.Collaborator.Id;
            target.CollaboratorName = source.Collaborator.Name;
            target.Content = source.Content;
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
            MergeTaskReplies(target, source);
        }

        /// <summary>
        /// Task event, linked through `TaskActivityId`; the payload and timestamp are serialized to
        /// JSON.
        /// </summary>
        public static void Map(TaskEventInfoData target, Data.Collaboration.EventInfoSnapshot source)
        {
            target.Id = source.Id;
            target.TaskActivityId = source.ActivityFeed;
            target.UserId = source.User;
            target.UserName = source.UserName;
            target.DataType = source.Data.Type;
            target.Version = source.Data.Version;
            target.Data = DataHelper.SerializeEventDataToJSON(source);
            target.Timestamp = DataHelper.SerializeZoneTimestampToJSON(source.Timestamp);
        }

        /// <summary>
        /// Notification row: refers by id to the follower, the feed and the triggering event, and
        /// records the activity type and the read flag.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.NotificationData target, Estimator.Data.Collaboration.NotificationSnapshot source)
        {
            target.Id = source.Id;
            target.FollowerId = source.Follower;
            target.ActivityFeedId = source.ActivityFeed;
            target.ActivityType = source.ActivityType;
            target.ActivityEventId = source.ActivityEvent;
            target.IsRead = source.IsRead;
        }

        /// <summary>
        /// Security role: copies name and description, then reconciles its permission rows.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.SecurityRoleData target, Estimator.Domain.Authorization.Model.SecurityRoleSnapshot source)
        {
            target.Id = source.Id;
            target.Name = source.Name;
            target.Description = source.Description;
            MergeSecurityPermissionsData(target, source);
        }

        /// <summary>
        /// Permission row: its role key comes from the `role` argument, and it pairs a feature with
        /// its permission set.
        /// </summary>
        public static void Map(
            Estimator.Persistence.EF.DataModel.SecurityRolePermissionData target,
            Estimator.Domain.Authorization.Model.SecurityRoleSnapshot role,
            Estimator.Domain.Authorization.Model.SecurityRoleSnapshot.PermissionInfoSnapshot source
        )
        {
            target.SecurityRoleId = role.Id;
            target.Feature = source.Feature;
            target.PermissionSet = source.PermissionSet;
        }

        /// <summary>
        /// Access tag definition: copies id, name and description.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.AccessTagData target, Estimator.Data.AccessTags.AccessTagSnapshot source)
        {
            target.Id = source.Id;
            target.Name = source.Name;
            target.Description = source.Description;
        }

        /// <summary>
        /// Proposal-level taggable component: it has no container or proposal column, only its
        /// source, and its tag links are merged afterwards.
        /// </summary>
        public static void Map(ProposalTaggableComponentData target, Estimator.Data.AccessTags.TaggableComponentSnapshot source)
        {
            target.Id = source.Id;
            target.SourceId = source.Source;
            MergeTagInfos(target, source);
        }

        /// <summary>
        /// A PBS whose container is the proposal itself gets a null `ContainerId`. For example,
        /// `Container` 7 and `Proposal` 7 store null, while `Container` 12 and `Proposal` 7 store
        /// 12. `Proposal` is read through `.Value`, so it must be present.
        /// </summary>
        public static void Map(PBSTaggableComponentData target, Estimator.Data.AccessTags.TaggableComponentSnapshot source)
        {
            target.Id = source.Id;
            target.SourceId = source.Source;
            target.ContainerId = source.Container == source.Proposal ? null : source.Container;
            target.ProposalComponentId = source.Proposal.Value;
            MergeTagInfos(target, source);
        }

        /// <summary>
        /// Task components always store their container, read through `.Value`, with no check
        /// against the proposal.
        /// </summary>
        public static void Map(TaskTaggableComponentData target, Estimator.Data.AccessTags.TaggableComponentSnapshot source)
        {
            target.Id = source.Id;
            target.SourceId = source.Source;
            target.ContainerId = source.Container.Value;
            target.ProposalComponentId = source.Proposal.Value;
            MergeTagInfos(target, source);
        }

        /// <summary>
        /// Taggable user: stores the id and source, then merges its tag links.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.UserTaggableData target, Estimator.Data.AccessTags.TaggableUserSnapshot source)
        {
            target.Id = source.Id;
            target.SourceId = source.Source;
            MergeTagInfos(target, source);
        }

        /// <summary>
        /// Workflow: `LinkType` is stored as `byte`, and the administrators are merged afterwards.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowData target, Estimator.Data.Workflow.WorkflowSnapshot source)
        {
            target.Id = source.Id;
            target.LinkType = (byte)source.LinkType;
            target.ProposalId = source.Proposal;
            MergeWorkflowAdmins(target, source);
        }

        /// <summary>
        /// Extension form for a workflow step: copies ordering (`Position`), the last-step flag and
        /// the lock setting, then merges the associated users.
        /// </summary>
        public static void Map(this Estimator.Persistence.EF.DataModel.WorkflowStepData target, Estimator.Data.Workflow.WorkflowStepSnapshot source)
        {
            target.Id = source.Id;
            target.AutoLock = source.AutoLock;
            target.Description = source.Description;
            target.DueDate = source.DueDate;
            target.IsLastStep = source.IsLastStep;
            target.Name = source.Name;
            target.Position = source.Position;
            target.WorkflowId = source.Workflow;
            MergeAssociatedUsers(target, source);
        }

        /// <summary>
        /// Workflow admin: `UserId` is written only when it differs from the snapshot.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowAdminData target, Estimator.Data.Workflow.WorkflowAdminSnapshot source)
        {
            if (target.UserId != source.User)
            {
                target.UserId = source.User;
            }
        }

        /// <summary>
        /// Step-associated user: `UserId` is written only when it differs.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowStepAssociatedUserData target, Estimator.Data.Workflow.AssociatedUserSnapshot source)
        {
            if (target.UserId != source.User)
            {
                target.UserId = source.User;
            }
        }

        /// <summary>
        /// PBS override user: `UserId` is written only when it differs.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowPBSAssociatedUserOverrideData target, Estimator.Data.Workflow.AssociatedUserSnapshot source)
        {
            if (target.UserId != source.User)
            {
                target.UserId = source.User;
            }
        }

        /// <summary>
        /// PBS step assignment: records which step the source is currently on.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowStepPBSAssignmentData target, Estimator.Data.Workflow.WorkflowStepAssignmentSnapshot source)
        {
            target.Id = source.Id;
            target.CurrentStepId = source.CurrentStep;
            target.SourceId = source.Source;
        }

        /// <summary>
        /// PBS step override: stores the due date for one step and source, then merges the
        /// override's users.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowStepPBSOverrideData target, Estimator.Data.Workflow.WorkflowStepOverrideSnapshot source)
        {
            target.Id = source.Id;
            target.DueDate = source.DueDate;
            target.SourceId = source.Source;
            target.StepId = source.Step;
            MergeOverrideAssociatedUsers(target, source);
        }

        /// <summary>
        /// Task override user: `UserId` is written only when it differs.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowTaskAssociatedUserOverrideData target, Estimator.Data.Workflow.AssociatedUserSnapshot source)
        {
            if (target.UserId != source.User)
            {
                target.UserId = source.User;
            }
        }

        /// <summary>
        /// Task step assignment: records which step the source is currently on.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowStepTaskAssignmentData target, Estimator.Data.Workflow.WorkflowStepAssignmentSnapshot source)
        {
            target.Id = source.Id;
            target.CurrentStepId = source.CurrentStep;
            target.SourceId = source.Source;
        }

        /// <summary>
        /// Task step override, mapped like the PBS override, with its associated users merged last.
        /// </summary>
        public static void Map(Estimator.Persistence.EF.DataModel.WorkflowStepTaskOverrideData target, Estimator.Data.Workflow.WorkflowStepOverrideSnapshot source)
        {
            target.Id = source.Id;
            target.DueDate = source.DueDate;
            target.SourceId = source.Source;
            target.StepId = source.Step;
            MergeOverrideAssociatedUsers(target, source);
        }
    }
}
