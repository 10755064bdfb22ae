/*
 * Converts collaboration, settings, report, security and licensing snapshots into new EF
 * data-model objects, and turns follower lists on stored activity-feed rows back into follower
 * snapshots. Each factory method allocates an empty target and hands it, with the snapshot and any
 * parent snapshot, to a Map overload that fills it. The ResolveFollowers overloads run the reverse
 * direction and take a caller-supplied async lookup for follower names. The class also holds two
 * shared Json.NET settings objects that are built once, when the type is initialized.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Newtonsoft.Json;
using NodaTime.Serialization.JsonNet;
using System;
using System.Threading.Tasks;
using CompanyDataSnapshot = VALNOTEC.BELROTIX.Estimator.Data.SystemSettings.CompanyDataSnapshot;
using ImportReportSnapshot = VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.ImportReportSnapshot;
using RegistrationSnapshot = VALNOTEC.BELROTIX.Estimator.Data.Licensing.RegistrationSnapshot;
using ReportDefaultsSnapshot = VALNOTEC.BELROTIX.Estimator.Data.SystemSettings.ReportDefaultsSnapshot;
using SecurityRoleSnapshot = VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model.SecurityRoleSnapshot;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        /// <summary>
        /// Each factory returns a fresh object on every call and does not add it to any context.
        /// Which Map overload runs depends on the static types of target and source, so changing a
        /// target's type silently changes the mapping.
        /// </summary>
        public static ProposalBreakdownStructureActivityFeedData GetData(ProposalBreakdownStructureActivitySnapshot source)
        {
            var target = new ProposalBreakdownStructureActivityFeedData();

            Map(target, source);

            return target;
        }

        /// <summary>
        /// Followers are child rows, so the owning activity is passed along with the follower,
        /// letting the Map overload fill in both the parent and the child.
        /// </summary>
        public static ProposalBreakdownStructureFollowerData GetData(
            ProposalBreakdownStructureActivitySnapshot activity,
            ActivityFeedSnapshot.FollowerSnapshot source)
        {
            var target = new ProposalBreakdownStructureFollowerData();

            Map(target, activity, source);

            return target;
        }

        /// <summary>
        /// This is an extension method. It needs its own name because GetTaskCommentData also takes
        /// a single CommentSnapshot, and C# overloads cannot differ only by return type.
        /// </summary>
        public static ProposalBreakdownStructureCommentData GetPBSCommentData(this CommentSnapshot source)
        {
            var target = new ProposalBreakdownStructureCommentData();

            Map(target, source);

            return target;
        }

        /// <summary>
        /// Passes the parent comment as well as the reply, so Map can see the comment a reply
        /// belongs to.
        /// </summary>
        public static ProposalBreakdownStructureReplyData GetPBSReplyData(CommentSnapshot comment, ReplySnapshot source)
        {
            var target = new ProposalBreakdownStructureReplyData();

            Map(target, comment, source);

            return target;
        }

        public static ProposalBreakdownStructureEventInfoData GetPBSEventInfoData(this EventInfoSnapshot source)
        {
            var target = new ProposalBreakdownStructureEventInfoData();

            Map(target, source);

            return target;
        }

        /// <summary>
        /// CompanyDataSnapshot is the using alias for the SystemSettings type, which keeps the
        /// overload unambiguous.
        /// </summary>
        public static CompanyData GetData(CompanyDataSnapshot source)
        {
            var target = new CompanyData();

            Map(target, source);

            return target;
        }

        public static ReportDefaultsData GetData(ReportDefaultsSnapshot source)
        {
            var target = new ReportDefaultsData();

            Map(target, source);

            return target;
        }

        public static TaskActivityFeedData GetData(TaskActivitySnapshot source)
        {
            var target = new TaskActivityFeedData();

            Map(target, source);

            return target;
        }

        public static TaskFollowerData GetData(
            TaskActivitySnapshot activity,
            ActivityFeedSnapshot.FollowerSnapshot source)
        {
            var target = new TaskFollowerData();

            Map(target, activity, source);

            return target;
        }

        /// <summary>
        /// This mirrors the PBS comment, reply and event-info trio with task-specific targets. The
        /// inputs are the same, but the EF types are different.
        /// </summary>
        public static TaskCommentData GetTaskCommentData(CommentSnapshot source)
        {
            var target = new TaskCommentData();

            Map(target, source);

            return target;
        }

        public static TaskReplyData GetTaskReplyData(CommentSnapshot comment, ReplySnapshot source)
        {
            var target = new TaskReplyData();

            Map(target, comment, source);

            return target;
        }

        public static TaskEventInfoData GetTaskEventInfoData(EventInfoSnapshot source)
        {
            var target = new TaskEventInfoData();

            Map(target, source);

            return target;
        }

        public static NotificationData GetNotificationData(NotificationSnapshot source)
        {
            var target = new NotificationData();

            Map(target, source);

            return target;
        }

        /// <summary>
        /// The ImportReportSnapshot alias pins this overload to the Domain.Import.Model type.
        /// </summary>
        public static ImportReportData GetData(ImportReportSnapshot source)
        {
            var target = new ImportReportData();

            Map(target, source);

            return target;
        }

        public static WhatIfReportData GetData(WhatIfReportSnapshot source)
        {
            var target = new WhatIfReportData();

            Map(target, source);

            return target;
        }

        public static SecurityRoleData GetData(SecurityRoleSnapshot source)
        {
            var target = new SecurityRoleData();

            Map(target, source);

            return target;
        }

        /// <summary>
        /// Each permission is mapped together with the role that owns it.
        /// </summary>
        public static SecurityRolePermissionData GetData(
            SecurityRoleSnapshot role,
            SecurityRoleSnapshot.PermissionInfoSnapshot source)
        {
            var target = new SecurityRolePermissionData();

            Map(target, role, source);

            return target;
        }

        public static RegistrationData GetData(this RegistrationSnapshot source)
        {
            var target = new RegistrationData();

            Map(target, source);

            return target;
        }

        /// <summary>
        /// ActivationSnapshot is fully qualified here because no alias is declared for it.
        /// </summary>
        public static ActivationData GetData(this VALNOTEC.BELROTIX.Estimator.Data.Licensing.ActivationSnapshot source)
        {
            var target = new ActivationData();

            Map(target, source);

            return target;
        }

        /// <summary>
        /// With DateTimeZoneHandling.Unspecified, Json.NET gives deserialized DateTime values
        /// DateTimeKind.Unspecified and does not shift them to local time or UTC.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Unspecified
        };

        /// <summary>
        /// GetSettings runs once, during static initialization of DataHelper. If it throws, the
        /// first use of the class fails with a TypeInitializationException.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = GetSettings();

        /// <summary>
        /// Builds snapshots in the same order the DTO's follower collection enumerates, and awaits
        /// each name lookup in turn.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> ResolveFollowers(
            SystemActivityFeedData dto,
            Func<EntityId, Task<StandardName>> resolveUser)
        {
            // A null collection gives an empty array, so callers never receive null.
            if (dto.Followers == null)
            {
                return new ActivityFeedSnapshot.FollowerSnapshot[0];
            }

            // The array is sized from Count up front, and idx fills it in enumeration order. For
            // example, three followers produce three slots, filled at 0, 1 and 2.
            var followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            var idx = 0;

            foreach (var follower in dto.Followers)
            {
                // The lookups run one after another, not concurrently. If any lookup throws, the
                // whole task faults and no partial array is returned.
                var name = await resolveUser((EntityId)follower.FollowerId);

                // Id keeps the raw FollowerId, and Name comes from the explicit
                // StandardName-to-string conversion.
                followers[idx] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follower.FollowerId,
                    Name = (string)name
                };

                idx++;
            }

            return followers;
        }

        /// <summary>
        /// This has the same logic as the SystemActivityFeedData overload. It exists only because
        /// each feed DTO is a different type.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> ResolveFollowers(
            ProposalActivityFeedData dto,
            Func<EntityId, Task<StandardName>> resolveUser)
        {
            if (dto.Followers == null)
            {
                return new ActivityFeedSnapshot.FollowerSnapshot[0];
            }

            var followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            var idx = 0;

            foreach (var follower in dto.Followers)
            {
                var name = await resolveUser((EntityId)follower.FollowerId);

                followers[idx] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follower.FollowerId,
                    Name = (string)name
                };

                idx++;
            }

            return followers;
        }

        /// <summary>
        /// Same as above, for breakdown-structure feeds. All four copies have to stay in step.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> ResolveFollowers(
            ProposalBreakdownStructureActivityFeedData dto,
            Func<EntityId, Task<StandardName>> resolveUser)
        {
            if (dto.Followers == null)
            {
                return new ActivityFeedSnapshot.FollowerSnapshot[0];
            }

            var followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            var idx = 0;

            foreach (var follower in dto.Followers)
            {
                var name = await resolveUser((EntityId)follower.FollowerId);

                followers[idx] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follower.FollowerId,
                    Name = (string)name
                };

                idx++;
            }

            return followers;
        }

        /// <summary>
        /// Same as above, for task feeds.
        /// </summary>
        private static async Task<ActivityFeedSnapshot.FollowerSnapshot[]> ResolveFollowers(
            TaskActivityFeedData dto,
            Func<EntityId, Task<StandardName>> resolveUser)
        {
            if (dto.Followers == null)
            {
                return new ActivityFeedSnapshot.FollowerSnapshot[0];
            }

            var followers = new ActivityFeedSnapshot.FollowerSnapshot[dto.Followers.Count];
            var idx = 0;

            foreach (var follower in dto.Followers)
            {
                var name = await resolveUser((EntityId)follower.FollowerId);

                followers[idx] = new ActivityFeedSnapshot.FollowerSnapshot
                {
                    Id = follower.FollowerId,
                    Name = (string)name
                };

                idx++;
            }

            return followers;
        }
    }
}
