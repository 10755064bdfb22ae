/*
 * Reconciles the persistence data-model collections with incoming domain snapshots for workflow
 * step users, step override users, entity locks, and activity feed followers and replies. Most
 * merges index the existing rows by key in a separate dictionary. They then walk the snapshot,
 * updating or keeping each match and striking its key, or adding a new row when there is no match.
 * Whatever keys remain at the end belong to rows that are gone from the snapshot, and those rows
 * are removed, so the collection ends up mirroring the snapshot. Lock merges differ: they only
 * append rows and never compare with or remove existing ones.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public static partial class DataHelper
    {
        /// <summary>
        /// Makes the step's associated-user rows match the snapshot, keyed by user id. Matched rows
        /// are updated in place through Map, new users get rows from GetData, and rows for users no
        /// longer in the snapshot are removed.
        /// </summary>
        private static void MergeAssociatedUsers(WorkflowStepData dto, WorkflowStepSnapshot snapshot)
        {
            // Count() is the LINQ extension, so snapshot.AssociatedUsers must not be null. A null
            // dto collection is only left null when the snapshot is also empty.
            if (dto.WorkflowStepAssociatedUsers == null && snapshot.AssociatedUsers.Count() == 0) //Cupboard is bare... no changes needed.
                return;

            //Use length of incoming array for both, deleted items will get removed.
            if (dto.WorkflowStepAssociatedUsers == null)
                dto.WorkflowStepAssociatedUsers = new List<WorkflowStepAssociatedUserData>(snapshot.AssociatedUsers.Count());

            // Populate dictionary by user from dto
            ICollection<WorkflowStepAssociatedUserData> dtoStepAssociatedUsers = dto.WorkflowStepAssociatedUsers;
            var snapshotStepAssociatedUsers = snapshot.AssociatedUsers;
            // ToDictionary throws on a repeated key, so the existing rows must have distinct
            // UserId values. Example: rows {A, B, C} and snapshot {B, D} update B, strike B's key,
            // add D, and leave A and C to be removed, giving {B, D}.
            var entityInDtoByUserId = dtoStepAssociatedUsers.ToDictionary(v => v.UserId);

            //Explode snapshot into DTO as added or updated
            foreach (AssociatedUserSnapshot snapshotAssociatedUser in snapshotStepAssociatedUsers)
            {
                // The snapshot's User value is looked up against the rows' UserId, so both must be
                // the same kind of user identifier.
                if (entityInDtoByUserId.TryGetValue(snapshotAssociatedUser.User, out var dtoAssociatedUser))
                {
                    //update entity in dto
                    Map(dtoAssociatedUser, snapshotAssociatedUser);

                    //Remove entity from list, do not need to process it again
                    entityInDtoByUserId.Remove(snapshotAssociatedUser.User);
                }
                else
                {

                    // New rows go into the collection but not into the dictionary, so the delete
                    // pass below never touches them.
                    dtoAssociatedUser = GetData(snapshotAssociatedUser);
                    dtoStepAssociatedUsers.Add(dtoAssociatedUser);
                }
            }

            //Handles the delete case.
            foreach (var dictentryPair in entityInDtoByUserId)
            {
                // The loop walks the dictionary, a separate copy, so removing from the collection
                // here does not disturb the enumeration.
                dtoStepAssociatedUsers.Remove(dictentryPair.Value);
            }
        }

        /// <summary>
        /// Same reconciliation as MergeAssociatedUsers, applied to the user rows of a PBS override.
        /// New rows are built with GetPBSOverrideData instead.
        /// </summary>
        private static void MergeOverrideAssociatedUsers(WorkflowStepPBSOverrideData dto, WorkflowStepOverrideSnapshot snapshot)
        {
            if (dto.WorkflowPBSOverrideAssociatedUsers == null && snapshot.AssociatedUsers.Count() == 0) //Cupboard is bare... no changes needed.
                return;

            //Use length of incoming array for both, deleted items will get removed.
            if (dto.WorkflowPBSOverrideAssociatedUsers == null)
                dto.WorkflowPBSOverrideAssociatedUsers = new List<WorkflowPBSAssociatedUserOverrideData>(snapshot.AssociatedUsers.Count());

            // Populate dictionary by user from dto
            ICollection<WorkflowPBSAssociatedUserOverrideData> dtoStepAssociatedUsers = dto.WorkflowPBSOverrideAssociatedUsers;
            var snapshotStepAssociatedUsers = snapshot.AssociatedUsers;
            // UserId values in the existing override rows must be unique, or ToDictionary throws
            // before any merging happens.
            var entityInDtoByUserId = dtoStepAssociatedUsers.ToDictionary(v => v.UserId);

            //Explode snapshot into DTO as added or updated
            foreach (AssociatedUserSnapshot snapshotAssociatedUser in snapshotStepAssociatedUsers)
            {
                if (entityInDtoByUserId.TryGetValue(snapshotAssociatedUser.User, out var dtoAssociatedUser))
                {
                    //update entity in dto
                    Map(dtoAssociatedUser, snapshotAssociatedUser);

                    //Remove entity from list, do not need to process it again
                    entityInDtoByUserId.Remove(snapshotAssociatedUser.User);
                }
                else
                {

                    // Unmatched snapshot users become new PBS override rows. Because they are not
                    // in the dictionary, they survive the delete pass.
                    dtoAssociatedUser = GetPBSOverrideData(snapshotAssociatedUser);
                    dtoStepAssociatedUsers.Add(dtoAssociatedUser);
                }
            }

            //Handles the delete case.
            foreach (var dictentryPair in entityInDtoByUserId)
            {
                dtoStepAssociatedUsers.Remove(dictentryPair.Value);
            }
        }

        /// <summary>
        /// Overload for task overrides. It follows the same match, add and remove steps against
        /// WorkflowTaskOverrideAssociatedUsers, keyed by UserId.
        /// </summary>
        private static void MergeOverrideAssociatedUsers(WorkflowStepTaskOverrideData dto, WorkflowStepOverrideSnapshot snapshot)
        {
            if (dto.WorkflowTaskOverrideAssociatedUsers == null && snapshot.AssociatedUsers.Count() == 0) //Cupboard is bare... no changes needed.
                return;

            //Use length of incoming array for both, deleted items will get removed.
            if (dto.WorkflowTaskOverrideAssociatedUsers == null)
                dto.WorkflowTaskOverrideAssociatedUsers = new List<WorkflowTaskAssociatedUserOverrideData>(snapshot.AssociatedUsers.Count());

            // Populate dictionary by user from dto
            ICollection<WorkflowTaskAssociatedUserOverrideData> dtoStepAssociatedUsers = dto.WorkflowTaskOverrideAssociatedUsers;
            var snapshotStepAssociatedUsers = snapshot.AssociatedUsers;
            var entityInDtoByUserId = dtoStepAssociatedUsers.ToDictionary(v => v.UserId);

            //Explode snapshot into DTO as added or updated
            foreach (AssociatedUserSnapshot snapshotAssociatedUser in snapshotStepAssociatedUsers)
            {
                if (entityInDtoByUserId.TryGetValue(snapshotAssociatedUser.User, out var dtoAssociatedUser))
                {
                    //update entity in dto
                    Map(dtoAssociatedUser, snapshotAssociatedUser);

                    //Remove entity from list, do not need to process it again
                    entityInDtoByUserId.Remove(snapshotAssociatedUser.User);
                }
                else
                {

                    // GetTaskOverrideData builds the row type this collection holds. The other
                    // overloads use GetData or GetPBSOverrideData for their own row types.
                    dtoAssociatedUser = GetTaskOverrideData(snapshotAssociatedUser);
                    dtoStepAssociatedUsers.Add(dtoAssociatedUser);
                }
            }

            //Handles the delete case.
            foreach (var dictentryPair in entityInDtoByUserId)
            {
                dtoStepAssociatedUsers.Remove(dictentryPair.Value);
            }
        }

        /// <summary>
        /// Fans the snapshot out to one merge per lock type: PBS, Task, Alias, ResourceEstimate,
        /// Trip and TravelEstimate. Each writes only its own collection, so the order of the calls
        /// does not matter. A lock whose type is none of these six is not copied.
        /// </summary>
        private static void MergeEntityLockObjects(EntityLockData dto, EntityLockSnapshot snapshot)
        {
            MergePBSLockObjects(dto, snapshot);
            MergeTaskLockObjects(dto, snapshot);
            MergeResourceAliasLockObjects(dto, snapshot);
            MergeResourceEstimateLockObjects(dto, snapshot);
            MergeTravelLockObjects(dto, snapshot);
            MergeTravelEstimateLockObjects(dto, snapshot);
        }

        /// <summary>
        /// Appends one PBSLockObjectData row per PBS lock in the snapshot. Existing rows are
        /// neither compared nor removed, so each call adds a row for every matching lock.
        /// </summary>
        private static void MergePBSLockObjects(EntityLockData dto, EntityLockSnapshot snapshot)
        {
            // ToArray materialises the filter once, so its Length can be tested and the same items
            // iterated without running the query twice.
            var snapshotLockObjects = snapshot.Locks.Where(l => l.Type == LockAggregateType.PBS).ToArray();
            if (dto.PBSLockObjects == null && snapshotLockObjects.Length == 0) // Cupboard is bare, nothing to change
                return;

            // The list is created only when there is at least one lock to add, because the early
            // return above covers the empty case.
            if (dto.PBSLockObjects == null)
                dto.PBSLockObjects = new List<PBSLockObjectData>();

            foreach (var lockObject in snapshotLockObjects)
            {
                // Each row takes the parent lock's Id and the snapshot lock's Source, so dto.Id
                // should already hold its final value when this runs.
                var lockObjectData = new PBSLockObjectData() { LockId = dto.Id, SourceId = lockObject.Source };
                dto.PBSLockObjects.Add(lockObjectData);
            }
        }

        /// <summary>
        /// Same append-only pattern as the PBS merge, for locks of type Task, written to
        /// TaskLockObjects.
        /// </summary>
        private static void MergeTaskLockObjects(EntityLockData dto, EntityLockSnapshot snapshot)
        {
            var snapshotLockObjects = snapshot.Locks.Where(l => l.Type == LockAggregateType.Task).ToArray();
            if (dto.TaskLockObjects == null && snapshotLockObjects.Length == 0) // Cupboard is bare, nothing to change
                return;

            if (dto.TaskLockObjects == null)
                dto.TaskLockObjects = new List<TaskLockObjectData>();

            foreach (var lockObject in snapshotLockObjects)
            {
                var lockObjectData = new TaskLockObjectData() { LockId = dto.Id, SourceId = lockObject.Source };
                dto.TaskLockObjects.Add(lockObjectData);
            }
        }

        /// <summary>
        /// Append-only merge for locks of type Alias. Each one becomes a
        /// ResourceAliasLockObjectData row tied to dto.Id.
        /// </summary>
        private static void MergeResourceAliasLockObjects(EntityLockData dto, EntityLockSnapshot snapshot)
        {
            var resourceAliases = snapshot.Locks.Where(l => l.Type == LockAggregateType.Alias).ToArray();
            if (dto.ResourceAliasLockObjects == null && resourceAliases.Length == 0) // Cupboard is bare, nothing to change
                return;

            if (dto.ResourceAliasLockObjects == null)
                dto.ResourceAliasLockObjects = new List<ResourceAliasLockObjectData>();

            foreach (var lockObject in resourceAliases)
            {
                var lockObjectData = new ResourceAliasLockObjectData() { LockId = dto.Id, SourceId = lockObject.Source };
                dto.ResourceAliasLockObjects.Add(lockObjectData);
            }
        }

        /// <summary>
        /// Append-only merge for ResourceEstimate locks into ResourceEstimateLockObjects. Nothing
        /// already in the collection is removed.
        /// </summary>
        private static void MergeResourceEstimateLockObjects(EntityLockData dto, EntityLockSnapshot snapshot)
        {
            var snapshotLockObjects = snapshot.Locks.Where(l => l.Type == LockAggregateType.ResourceEstimate).ToArray();
            if (dto.ResourceEstimateLockObjects == null && snapshotLockObjects.Length == 0) // Cupboard is bare, nothing to change
                return;

            if (dto.ResourceEstimateLockObjects == null)
                dto.ResourceEstimateLockObjects = new List<ResourceEstimateLockObjectData>();

            foreach (var lockObject in snapshotLockObjects)
            {
                var lockObjectData = new ResourceEstimateLockObjectData() { LockId = dto.Id, SourceId = lockObject.Source };
                dto.ResourceEstimateLockObjects.Add(lockObjectData);
            }
        }

        /// <summary>
        /// Copies locks of type Trip into TravelLockObjects, one new row per lock, using the same
        /// LockId and SourceId mapping.
        /// </summary>
        private static void MergeTravelLockObjects(EntityLockData dto, EntityLockSnapshot snapshot)
        {
            var snapshotLockObjects = snapshot.Locks.Where(l => l.Type == LockAggregateType.Trip).ToArray();
            if (dto.TravelLockObjects == null && snapshotLockObjects.Length == 0) // Cupboard is bare, nothing to change
                return;

            if (dto.TravelLockObjects == null)
                dto.TravelLockObjects = new List<TravelLockObjectData>();

            foreach (var lockObject in snapshotLockObjects)
            {
                var lockObjectData = new TravelLockObjectData() { LockId = dto.Id, SourceId = lockObject.Source };
                dto.TravelLockObjects.Add(lockObjectData);
            }
        }

        /// <summary>
        /// Copies TravelEstimate locks into TravelEstimateLockObjects. The list is created only
        /// when the snapshot has at least one such lock.
        /// </summary>
        private static void MergeTravelEstimateLockObjects(EntityLockData dto, EntityLockSnapshot snapshot)
        {
            var snapshotLockObjects = snapshot.Locks.Where(l => l.Type == LockAggregateType.TravelEstimate).ToArray();
            if (dto.TravelEstimateLockObjects == null && snapshotLockObjects.Length == 0) // Cupboard is bare, nothing to change
                return;

            if (dto.TravelEstimateLockObjects == null)
                dto.TravelEstimateLockObjects = new List<TravelEstimateLockObjectData>();

            foreach (var lockObject in snapshotLockObjects)
            {
                var lockObjectData = new TravelEstimateLockObjectData() { LockId = dto.Id, SourceId = lockObject.Source };
                dto.TravelEstimateLockObjects.Add(lockObjectData);
            }
        }

        /// <summary>
        /// Makes the system feed's follower rows match the snapshot's followers, keyed by follower
        /// id. Matched followers are kept unchanged, missing ones are added, and extra rows are
        /// removed. Followers is read through Length, so it must be a non-null array.
        /// </summary>
        private static void MergeSystemFollowers(SystemActivityFeedData dto, SystemActivitySnapshot snapshot)
        {
            if (dto.Followers == null && snapshot.Followers.Length == 0) //Cupboard is bare... no changes needed.
                return;

            if (dto.Followers == null)
            {
                dto.Followers = new List<SystemFollowerData>(snapshot.Followers.Length);
            }

            ICollection<SystemFollowerData> dtoStepFollowers = dto.Followers;
            var snapshotStepFollowers = snapshot.Followers;
            // Rows are keyed by FollowerId and matched against the snapshot follower's Id, so
            // FollowerId values must be unique among the existing rows.
            var entityInDtoById = dtoStepFollowers.ToDictionary(v => v.FollowerId);

            //Explode snapshot into DTO as added or updated
            foreach (var snapshotFollower in snapshotStepFollowers)
            {
                // A matched follower carries no other data to update, so the row is kept as it is
                // and only struck from the delete list.
                if (entityInDtoById.TryGetValue(snapshotFollower.Id, out var dtoFollower))
                {
                    entityInDtoById.Remove(snapshotFollower.Id);
                }
                else
                {
                    // GetData receives the whole feed snapshot along with the follower, so a new
                    // row can take values from its parent feed.
                    dtoFollower = GetData(snapshot, snapshotFollower);
                    dtoStepFollowers.Add(dtoFollower);
                }
            }

            //Handles the delete case.
            foreach (var dictentryPair in entityInDtoById)
            {
                // Followers still in the dictionary were not in the snapshot, so their rows are
                // dropped from the feed.
                dtoStepFollowers.Remove(dictentryPair.Value);
            }
        }

        /// <summary>
        /// Reconciles a system comment's reply rows with the snapshot by reply Id. Existing replies
        /// are updated, new ones are added, and missing ones are removed.
        /// </summary>
        private static void MergeSystemReplies(SystemCommentData dto, CommentSnapshot snapshot)
        {
            if (dto.Replies == null && snapshot.Replies.Length == 0) //Cupboard is bare... no changes needed.
                return;

            if (dto.Replies == null)
            {
                dto.Replies = new List<SystemReplyData>(snapshot.Replies.Length);
            }

            ICollection<SystemReplyData> dtoReplies = dto.Replies;
            var snapshotReplies = snapshot.Replies;
            // Reply rows are keyed by their own Id, which must be unique, and are matched against
            // the snapshot reply's Id.
            var entityInDtoById = dtoReplies.ToDictionary(v => v.Id);

            //Explode snapshot into DTO as added or updated
            foreach (var snapshotReply in snapshotReplies)
            {
                if (entityInDtoById.TryGetValue(snapshotReply.Id, out var dtoReply))
                {
                    // Map runs only when the content or the collaborator id differs, so a reply
                    // with neither change is left untouched. snapshotReply.Collaborator must be
                    // non-null for the Id read.
                    if (dtoReply.Content != snapshotReply.Content || dtoReply.CollaboratorId != snapshotReply.Collaborator.Id)
                        Map(dtoReply, snapshot, snapshotReply);
                    entityInDtoById.Remove(snapshotReply.Id);
                }
                else
                {
                    // New replies are built with GetSystemReplyData from both the comment snapshot
                    // and the reply, then added outside the dictionary.
                    dtoReply = GetSystemReplyData(snapshot, snapshotReply);
                    dtoReplies.Add(dtoReply);
                }
            }

            //Handles the delete case.
            foreach (var dictentryPair in entityInDtoById)
            {
                dtoReplies.Remove(dictentryPair.Value);
            }
        }

        /// <summary>
        /// Proposal counterpart of MergeSystemFollowers. Followers are matched on FollowerId, kept
        /// when present, added through GetData and removed when absent from the snapshot.
        /// </summary>
        private static void MergeProposalFollowers(ProposalActivityFeedData dto, ProposalActivitySnapshot snapshot)
        {
            if (dto.Followers == null && snapshot.Followers.Length == 0) //Cupboard is bare... no changes needed.
                return;

            if (dto.Followers == null)
            {
                dto.Followers = new List<ProposalFollowerData>(snapshot.Followers.Length);
            }

            ICollection<ProposalFollowerData> dtoStepFollowers = dto.Followers;
            var snapshotStepFollowers = snapshot.Followers;
            var entityInDtoById = dtoStepFollowers.ToDictionary(v => v.FollowerId);

            //Explode snapshot into DTO as added or updated
            foreach (var snapshotFollower in snapshotStepFollowers)
            {
                if (entityInDtoById.TryGetValue(snapshotFollower.Id, out var dtoFollower))
                {
                    entityInDtoById.Remove(snapshotFollower.Id);
                }
                else
                {
                    dtoFollower = GetData(snapshot, snapshotFollower);
                    dtoStepFollowers.Add(dtoFollower);
                }
            }

            //Handles the delete case.
            foreach (var dictentryPair in entityInDtoById)
            {
                dtoStepFollowers.Remove(dictentryPair.Value);
            }
        }

        /// <summary>
        /// Proposal counterpart of MergeSystemReplies. Replies are matched on Id, remapped only on
        /// a content or collaborator change, built with GetProposalReplyData when new, and removed
        /// when missing.
        /// </summary>
        private static void MergeProposalReplies(ProposalCommentData dto, CommentSnapshot snapshot)
        {
            if (dto.Replies == null && snapshot.Replies.Length == 0) //Cupboard is bare... no changes needed.
                return;

            if (dto.Replies == null)
            {
                dto.Replies = new List<ProposalReplyData>(snapshot.Replies.Length);
            }

            ICollection<ProposalReplyData> dtoReplies = dto.Replies;
            var snapshotReplies = snapshot.Replies;
            var entityInDtoById = dtoReplies.ToDictionary(v => v.Id);

            //Explode snapshot into DTO as added or updated
            foreach (var snapshotReply in snapshotReplies)
            {
                if (entityInDtoById.TryGetValue(snapshotReply.Id, out var dtoReply))
                {
                    // Example: a stored reply with content "a" and a snapshot reply with content
                    // "b" but the same collaborator differ on content, so Map rewrites the row. If
                    // both fields are equal, the row is left as it is.
                    if (dtoReply.Content != snapshotReply.Content || dtoReply.CollaboratorId != snapshotReply.Collaborator.Id)
                        Map(dtoReply, snapshot, snapshotReply);
                    entityInDtoById.Remove(snapshotReply.Id);
                }
                else
                {
                    dtoReply = GetProposalReplyData(snapshot, snapshotReply);
                    dtoReplies.Add(dtoReply);
                }
            }

            //Handles the delete case.
            foreach (var dictentryPair in entityInDtoById)
            {
                dtoReplies.Remove(dictentryPair.Value);
            }
        }
    }
}
