/*
 * Turns Entity Framework data rows for proposals, tasks, resources, travel, users, activity feeds,
 * settings, licensing and access tags into snapshot objects, copying keys and scalar values and
 * converting stored codes to enums. Most mappings are synchronous, but activity-feed headers are
 * built asynchronously because their followers are resolved through a caller-supplied lookup
 * delegate. Several mappings read navigation properties such as ProposalBreakdownStructure, Task,
 * Destination or Proposal, so callers must load those relations before mapping. Tag collections go
 * through per-type list builders that return an empty list instead of null, and licensing rows
 * pass through EncryptionSecurity.DecryptData before or after JSON deserialization.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Data.Licensing;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.SystemSettings;
using VALNOTEC.BELROTIX.Estimator.Data.UserManagement;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        #region Proposal Snapshot

        /// <summary>
        /// Maps a PBS content row; the cast to ContentType does not check that the stored value is
        /// a defined enum member, so an unknown code passes through unchanged.
        /// </summary>
        public static PBSContentSnapshot GetSnapshot(this PBSContentData dto)
        {
            return new PBSContentSnapshot
            {
                Id = dto.Id,
                PBS = dto.PBSDataId,
                Type = (ContentType)dto.Type,
                Size = dto.Size
            };
        }

        /// <summary>
        /// Same as the PBS content mapping, with the attachment's FileName added; the owning PBS
        /// key comes from PBSDataId.
        /// </summary>
        public static PBSAttachmentContentSnapshot GetSnapshot(this PBSAttachmentContentData dto)
        {
            return new PBSAttachmentContentSnapshot
            {
                Id = dto.Id,
                PBS = dto.PBSDataId,
                Type = (ContentType)dto.Type,
                FileName = dto.FileName,
                Size = dto.Size
            };
        }

        /// <summary>
        /// The Proposal key is read through the ProposalBreakdownStructure navigation, so that
        /// relation must be loaded or a NullReferenceException is thrown; duration and custom field
        /// values are built by the class's own helpers from the same row.
        /// </summary>
        public static TaskSnapshot GetSnapshot(TaskData dto)
        {
            return new TaskSnapshot
            {
                Id = dto.Id,
                ProposalBreakdownStructure = dto.ProposalBreakdownStructureId,
                Proposal = dto.ProposalBreakdownStructure.ProposalDataId,
                Name = dto.Name,
                Description = dto.Description,
                Quantity = dto.Quantity,
                Fee = dto.Fee,
                Duration = GetTaskDurationSnapshot(dto),
                TaskCustomFieldValues = GetTaskCustomFieldValueSnapshots(dto)
            };
        }

        /// <summary>
        /// Maps task content to its owning task through TaskDataId, with the same unchecked
        /// ContentType cast as the PBS variants.
        /// </summary>
        public static TaskContentSnapshot GetSnapshot(this TaskContentData dto)
        {
            return new TaskContentSnapshot
            {
                Id = dto.Id,
                Task = dto.TaskDataId,
                Type = (ContentType)dto.Type,
                Size = dto.Size
            };
        }

        /// <summary>
        /// Attachment counterpart of the task content mapping, adding FileName.
        /// </summary>
        public static TaskAttachmentContentSnapshot GetSnapshot(this TaskAttachmentContentData dto)
        {
            return new TaskAttachmentContentSnapshot
            {
                Id = dto.Id,
                Task = dto.TaskDataId,
                Type = (ContentType)dto.Type,
                FileName = dto.FileName,
                Size = dto.Size
            };
        }

        #endregion

        /// <summary>
        /// Copies every stored user field, including Password and Salt exactly as held in the row,
        /// and converts the stored login code to UserLoginType.
        /// </summary>
        public static UserSnapshot GetSnapshot(this UserData dto)
        {
            return new UserSnapshot
            {
                Id = dto.Id,
                Email = dto.Email,
                Name = dto.Name,
                Password = dto.Password,
                Salt = dto.Salt,
                LastLogin = dto.LastLogin,
                LoginCount = dto.LoginCount,
                Disabled = dto.Disabled,
                LoginType = (UserLoginType)dto.LoginType,
                ExternalId = dto.ExternalId,
                SecurityRoleId = dto.SecurityRoleId
            };
        }

        #region Resource Snapshot

        /// <summary>
        /// Proposal comes from the loaded ProposalBreakdownStructure navigation, while the PBS key
        /// itself comes from the foreign key column, so both must point at the same structure; the
        /// resource identity is built by a shared helper that also serves travel rows.
        /// </summary>
        public static ResourceAliasSnapshot GetSnapshot(this ResourceAliasData dto)
        {
            return new ResourceAliasSnapshot
            {
                Id = dto.Id,
                Proposal = dto.ProposalBreakdownStructure.ProposalDataId,
                ProposalBreakdownStructure = dto.ProposalBreakdownStructureId,
                Name = dto.Name,
                Timestamp = dto.Timestamp,
                Type = (ResourceAliasType)dto.Type,
                ResourceIdentity = GetResourceIdentitySnapshot(dto)
            };
        }

        /// <summary>
        /// The PBS key is taken from the loaded Task navigation rather than a column on the
        /// estimate, so Task must be included in the query; spread and discrete values are built by
        /// helpers from the same row.
        /// </summary>
        public static ResourceEstimateSnapshot GetSnapshot(ResourceEstimateData dto)
        {
            return new ResourceEstimateSnapshot
            {
                Id = dto.Id,
                ProposalBreakdownStructure = dto.Task.ProposalBreakdownStructureId,
                Alias = dto.ResourceAliasId,
                Task = dto.TaskId,
                EquivalentHeads = dto.EquivalentHeads,
                Fee = dto.Fee,
                Spread = GetSpreadSnapshot(dto),
                DiscreteValues = GetResourceEstimateDiscreteValueSnapshots(dto)
            };
        }

        #endregion

        #region Activities

        /// <summary>
        /// The Id and Source members are assigned before the await; once ResolveFollowers
        /// completes, using resolveUser to turn follower ids into names, Followers is set and the
        /// snapshot is returned.
        /// </summary>
        public static async Task<SystemActivitySnapshot> GetSnapshotAsync(SystemActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            return new SystemActivitySnapshot
            {
                Id = dto.Id,
                Source = dto.Source,
                Followers = await ResolveFollowers(dto, resolveUser)
            };
        }

        /// <summary>
        /// System comments are tagged ActivityType.System and linked to their feed through
        /// SystemActivityId; the stored timestamp is converted back to a zoned value and replies
        /// are built from the same row.
        /// </summary>
        public static CommentSnapshot GetSnapshot(SystemCommentData dto)
        {
            return new CommentSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.SystemActivityId,
                ActivityType = ActivityType.System,
                Collaborator = new CommentSnapshot.CollaboratorSnapshot
                {
                    Id = dto.CollaboratorId,
                    Name = dto.CollaboratorName
                },
                Content = dto.Content,
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp),
                Replies = GetReplies(dto)
            };
        }

        /// <summary>
        /// Event payload and timestamp are both deserialized from stored text; the user's name is
        /// the copy kept on the event row, not a fresh lookup.
        /// </summary>
        public static EventInfoSnapshot GetSnapshot(SystemEventInfoData dto)
        {
            return new EventInfoSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.SystemActivityId,
                ActivityType = ActivityType.System,
                User = dto.UserId,
                UserName = dto.UserName,
                Data = DeserializeEventData(dto),
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp)
            };
        }

        /// <summary>
        /// Proposal feed header: Source is the proposal key, and followers are resolved through the
        /// same delegate-driven path as the other feed types.
        /// </summary>
        public static async Task<ProposalActivitySnapshot> GetSnapshotAsync(this ProposalActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            return new ProposalActivitySnapshot
            {
                Id = dto.Id,
                Source = dto.ProposalId,
                Followers = await ResolveFollowers(dto, resolveUser)
            };
        }

        /// <summary>
        /// Identical in shape to the system comment mapping, but linked through ProposalActivityId
        /// and marked ActivityType.Proposal, which tells consumers which feed table ActivityFeed
        /// refers to.
        /// </summary>
        public static CommentSnapshot GetSnapshot(this ProposalCommentData dto)
        {
            return new CommentSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.ProposalActivityId,
                ActivityType = ActivityType.Proposal,
                Collaborator = new CommentSnapshot.CollaboratorSnapshot
                {
                    Id = dto.CollaboratorId,
                    Name = dto.CollaboratorName
                },
                Content = dto.Content,
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp),
                Replies = GetReplies(dto)
            };
        }

        /// <summary>
        /// Proposal event: ActivityFeed holds ProposalActivityId, and ActivityType.Proposal tells
        /// which kind of feed that key belongs to.
        /// </summary>
        public static EventInfoSnapshot GetSnapshot(this ProposalEventInfoData dto)
        {
            return new EventInfoSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.ProposalActivityId,
                ActivityType = ActivityType.Proposal,
                User = dto.UserId,
                UserName = dto.UserName,
                Data = DeserializeEventData(dto),
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp)
            };
        }

        /// <summary>
        /// PBS feed header, with Source taken from PBSId.
        /// </summary>
        public static async Task<ProposalBreakdownStructureActivitySnapshot> GetSnapshotAsync(ProposalBreakdownStructureActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            return new ProposalBreakdownStructureActivitySnapshot
            {
                Id = dto.Id,
                Source = dto.PBSId,
                Followers = await ResolveFollowers(dto, resolveUser)
            };
        }

        /// <summary>
        /// PBS comment, linked through PBSActivityId and marked ActivityType.PBS.
        /// </summary>
        public static CommentSnapshot GetSnapshot(this ProposalBreakdownStructureCommentData dto)
        {
            return new CommentSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.PBSActivityId,
                ActivityType = ActivityType.PBS,
                Collaborator = new CommentSnapshot.CollaboratorSnapshot
                {
                    Id = dto.CollaboratorId,
                    Name = dto.CollaboratorName
                },
                Content = dto.Content,
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp),
                Replies = GetReplies(dto)
            };
        }

        /// <summary>
        /// PBS event, linked through PBSActivityId and marked ActivityType.PBS.
        /// </summary>
        public static EventInfoSnapshot GetSnapshot(this ProposalBreakdownStructureEventInfoData dto)
        {
            return new EventInfoSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.PBSActivityId,
                ActivityType = ActivityType.PBS,
                User = dto.UserId,
                UserName = dto.UserName,
                Data = DeserializeEventData(dto),
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp)
            };
        }

        #endregion

        #region System Settings

        /// <summary>
        /// Only the key and the company name are carried into the snapshot.
        /// </summary>
        public static CompanyDataSnapshot GetSnapshot(CompanyData dto)
        {
            return new CompanyDataSnapshot
            {
                Id = dto.Id, 
                Name = dto.CompanyName
            };
        }

        /// <summary>
        /// Settings are kept as JSON text and turned into ReportOptionsSnapshot on each mapping.
        /// </summary>
        public static ReportDefaultsSnapshot GetSnapshot(ReportDefaultsData dto)
        {
            return new ReportDefaultsSnapshot
            {
                Id = dto.Id,
                Settings = DeserializeJSONToData<ReportOptionsSnapshot>(dto.Settings)
            };
        }

        #endregion

        /// <summary>
        /// Task feed header, with Source taken from TaskId; followers resolved as for the other
        /// feeds.
        /// </summary>
        public static async Task<TaskActivitySnapshot> GetSnapshotAsync(TaskActivityFeedData dto, Func<EntityId, Task<StandardName>> resolveUser)
        {
            return new TaskActivitySnapshot
            {
                Id = dto.Id,
                Source = dto.TaskId,
                Followers = await ResolveFollowers(dto, resolveUser)
            };
        }

        /// <summary>
        /// Task comment, linked through TaskActivityId and marked ActivityType.Task.
        /// </summary>
        public static CommentSnapshot GetSnapshot(this TaskCommentData dto)
        {
            return new CommentSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.TaskActivityId,
                ActivityType = ActivityType.Task,
                Collaborator = new CommentSnapshot.CollaboratorSnapshot
                {
                    Id = dto.CollaboratorId,
                    Name = dto.CollaboratorName
                },
                Content = dto.Content,
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp),
                Replies = GetReplies(dto)
            };
        }

        /// <summary>
        /// Task event, linked through TaskActivityId and marked ActivityType.Task.
        /// </summary>
        public static EventInfoSnapshot GetSnapshot(this TaskEventInfoData dto)
        {
            return new EventInfoSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.TaskActivityId,
                ActivityType = ActivityType.Task,
                User = dto.UserId,
                UserName = dto.UserName,
                Data = DeserializeEventData(dto),
                Timestamp = DeserializeZoneTimestamp(dto.Timestamp)
            };
        }

        /// <summary>
        /// Unlike comments and events, the activity type is copied from the row itself, because one
        /// notification table serves every feed kind.
        /// </summary>
        public static NotificationSnapshot GetSnapshot(NotificationData dto)
        {
            return new NotificationSnapshot
            {
                Id = dto.Id,
                ActivityFeed = dto.ActivityFeedId,
                ActivityType = dto.ActivityType,
                ActivityEvent = dto.ActivityEventId,
                Follower = dto.FollowerId,
                IsRead = dto.IsRead
            };
        }

        /// <summary>
        /// Permission information is built by a helper from the same role row.
        /// </summary>
        public static SecurityRoleSnapshot GetSnapshot(SecurityRoleData dto)
        {
            return new SecurityRoleSnapshot
            {
                Id = dto.Id,
                Name = dto.Name,
                Description = dto.Description,
                PermissionsInfo = GetSecurityPermissions(dto)
            };
        }

        /// <summary>
        /// Registration content is stored as one encoded block: the whole string is passed to
        /// DecryptData with the Registration content type first, and only the result is parsed as
        /// JSON.
        /// </summary>
        public static RegistrationSnapshot GetSnapshot(this RegistrationData dto)
        {
            string content = EncryptionSecurity.DecryptData(dto.Content, LicenseContentType.Registration);

            return new RegistrationSnapshot
            {
                Id = dto.Id,
                Info = DeserializeJSONToData<RegistrationInfoSnapshot>(content)
            };
        }

        /// <summary>
        /// Activation reverses the registration order: the stored content is parsed as JSON first,
        /// then only its Algorithm field is passed to DecryptData with the Algorithm content type,
        /// while Content is copied without conversion.
        /// </summary>
        public static ActivationSnapshot GetSnapshot(this ActivationData dto)
        {
            var info = DeserializeJSONToData<ActivationDataInfo>(dto.Content);

            return new ActivationSnapshot
            {
                Id = dto.Id,
                Algorithm = EncryptionSecurity.DecryptData(info.Algorithm, LicenseContentType.Algorithm),
                Content = info.Content
            };
        }

        #region Travel

        /// <summary>
        /// Needs both the ProposalBreakdownStructure and Destination navigations loaded, the first
        /// for the proposal key and the second for the Conflicted flag; identity and expenses come
        /// from helpers shared with resource mapping.
        /// </summary>
        public static TravelSnapshot GetSnapshot(TravelData dto)
        {
            return new TravelSnapshot
            {
                Id = dto.Id,
                Proposal = dto.ProposalBreakdownStructure.ProposalDataId,
                ProposalBreakdownStructure = dto.ProposalBreakdownStructureId,
                Name = dto.Name,
                Timestamp = dto.Timestamp,
                Destination = new TravelSnapshot.DestinationSnapshot
                {
                    Id = dto.DestinationId,
                    Conflicted = dto.Destination.Conflicted
                },
                Identity = GetResourceIdentitySnapshot(dto),
                Expenses = GetTravelExpensesDataSnapshot(dto)
            };
        }

        /// <summary>
        /// As with resource estimates, the PBS key is read through the loaded Task navigation;
        /// spread, discrete values and per-estimate expenses are each built by their own helper.
        /// </summary>
        public static TravelEstimateSnapshot GetSnapshot(TravelEstimateData dto)
        {
            return new TravelEstimateSnapshot
            {
                Id = dto.Id,
                ProposalBreakdownStructure = dto.Task.ProposalBreakdownStructureId,
                Travel = dto.TravelId,
                Task = dto.TaskId,
                Days = dto.Days,
                Fee = dto.Fee,
                People = dto.People,
                Spread = GetSpreadSnapshot(dto),
                DiscreteValues = GetTravelEstimateDiscreteValueSnapshots(dto),
                Expenses = GetTravelEstimateExpenseSnapshots(dto)
            };
        }

        #endregion

        #region AccessTags Snapshot

        /// <summary>
        /// Plain copy of the tag's key, name and description.
        /// </summary>
        public static AccessTagSnapshot GetSnapshot(this AccessTagData dto)
        {
            return new AccessTagSnapshot
            {
                Id = dto.Id,
                Name = dto.Name,
                Description = dto.Description
            };
        }

        /// <summary>
        /// The component type is chosen from the loaded Proposal navigation: a row whose proposal
        /// has IsTemplate set becomes ProposalTemplate, any other becomes Proposal. Container and
        /// Proposal are left unset because a proposal sits at the top of the hierarchy.
        /// </summary>
        public static TaggableComponentSnapshot GetSnapshot(ProposalTaggableComponentData dto)
        {
            return new TaggableComponentSnapshot()
            {
                Id = dto.Id,
                Source = dto.SourceId,
                ComponentType = dto.Proposal.IsTemplate ? ComponentType.ProposalTemplate : ComponentType.Proposal,
                Tags = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// When the PBS row has no container, the proposal component key takes its place, so a
        /// top-level structure with ContainerId null and ProposalComponentId 7 gets Container 7 and
        /// Proposal 7.
        /// </summary>
        public static TaggableComponentSnapshot GetSnapshot(PBSTaggableComponentData dto)
        {
            return new TaggableComponentSnapshot()
            {
                Id = dto.Id,
                Source = dto.SourceId,
                Container = dto.ContainerId ?? dto.ProposalComponentId,
                Proposal = dto.ProposalComponentId,
                ComponentType = ComponentType.PBS,
                Tags = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Unlike the PBS mapping, ContainerId is copied as is, with no fallback to the proposal
        /// component.
        /// </summary>
        public static TaggableComponentSnapshot GetSnapshot(TaskTaggableComponentData dto)
        {
            return new TaggableComponentSnapshot()
            {
                Id = dto.Id,
                Source = dto.SourceId,
                Container = dto.ContainerId,
                Proposal = dto.ProposalComponentId,
                ComponentType = ComponentType.Task,
                Tags = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Users have no container or proposal, so only the key, source and tag list are mapped.
        /// </summary>
        public static TaggableUserSnapshot GetSnapshot(UserTaggableData dto)
        {
            return new TaggableUserSnapshot()
            {
                Id = dto.Id,
                Source = dto.SourceId,
                Tags = GetSnapshots(dto)
            };
        }

        /// <summary>
        /// Null and empty tag collections both yield a new empty list, so callers never receive
        /// null; otherwise each tag is mapped in collection order, e.g. three tags give a
        /// three-item list.
        /// </summary>
        public static IList<TagInfoSnapshot> GetSnapshots(ProposalTaggableComponentData dto)
        {
            if(dto.Tags == null || dto.Tags.Count() == 0)
            {
                return new List<TagInfoSnapshot>();
            }

            return dto.Tags.Select(t => GetSnapshot(t)).ToList();
        }

        /// <summary>
        /// Same null and empty handling as the proposal tag builder, applied to PBS tags.
        /// </summary>
        public static IList<TagInfoSnapshot> GetSnapshots(PBSTaggableComponentData dto)
        {
            if(dto.Tags == null || dto.Tags.Count() == 0)
            {
                return new List<TagInfoSnapshot>();
            }

            return dto.Tags.Select(t => GetSnapshot(t)).ToList();
        }

        /// <summary>
        /// Same null and empty handling, applied to task tags.
        /// </summary>
        public static IList<TagInfoSnapshot> GetSnapshots(TaskTaggableComponentData dto)
        {
            if(dto.Tags == null || dto.Tags.Count() == 0)
            {
                return new List<TagInfoSnapshot>();
            }

            return dto.Tags.Select(t => GetSnapshot(t)).ToList();
        }

        /// <summary>
        /// Same null and empty handling, applied to user tags.
        /// </summary>
        public static IList<TagInfoSnapshot> GetSnapshots(UserTaggableData dto)
        {
            if(dto.Tags == null || dto.Tags.Count() == 0)
            {
                return new List<TagInfoSnapshot>();
            }

            return dto.Tags.Select(t => GetSnapshot(t)).ToList();
        }

        #region Helpers

        /// <summary>
        /// Pairs the tagged component's key with the tag's key.
        /// </summary>
        static TagInfoSnapshot GetSnapshot(ProposalTagInfoData tagInfo)
        {
            return new TagInfoSnapshot
            {
                Component = tagInfo.ComponentId,
                Tag = tagInfo.TagId
            };
        }

        static TagInfoSnapshot GetSnapshot(PBSTagInfoData tagInfo)
        {
            return new TagInfoSnapshot
            {
                Component = tagInfo.ComponentId,
                Tag = tagInfo.TagId
            };
        }

        static TagInfoSnapshot GetSnapshot(TaskTagInfoData tagInfo)
        {
            return new TagInfoSnapshot
            {
                Component = tagInfo.ComponentId,
                Tag = tagInfo.TagId
            };
        }

        /// <summary>
        /// User tag rows keep the owning key in TaggableUserId, which is mapped into Component so
        /// user tags share the shape of component tags.
        /// </summary>
        static TagInfoSnapshot GetSnapshot(UserTagInfoData tagInfo)
        {
            return new TagInfoSnapshot
            {
                Component = tagInfo.TaggableUserId,
                Tag = tagInfo.TagId
            };
        }

        #endregion

        #endregion
    }
}
