/*
 * Holds a user account: sign-in details, login statistics, a disabled flag, a byte-coded login
 * type with an optional external id, and one security role. Most of its collections group the
 * user's activity at four levels (system, proposal, breakdown structure and task), each with
 * followers, comments, replies and events. The rest tie the user to notifications, workflow
 * membership and overrides, entity locks, proposal access and update records, and persisted
 * grants.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
	public class UserData
	{
		public Guid Id { get; set; }
		public string Email { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Password and Salt are stored as raw byte arrays, not text.
		/// </summary>
		public byte[] Password { get; set; }
		public byte[] Salt { get; set; }
		/// <summary>
		/// LastLogin is null when no login time is stored; LoginCount defaults to zero on a new
		/// instance.
		/// </summary>
		public DateTime? LastLogin { get; set; }
		public int LoginCount { get; set; }
		public bool Disabled { get; set; }
		public byte LoginType { get; set; }
        public string ExternalId { get; set; }
		/// <summary>
		/// SecurityRoleId is a non-nullable Guid, so every user row names exactly one role.
		/// </summary>
		public Guid SecurityRoleId { get; set; }

		/// <summary>
		/// The sixteen collections from here to TaskEvents come in groups of four per level, in the
		/// same order of followers, comments, replies and events.
		/// </summary>
		public ICollection<SystemFollowerData> Followers { get; set; }
		public ICollection<SystemCommentData> Comments { get; set; }
		public ICollection<SystemReplyData> Replies { get; set; }
		public ICollection<SystemEventInfoData> Events { get; set; }
		public ICollection<ProposalFollowerData> ProposalFollowers { get; set; }
		public ICollection<ProposalCommentData> ProposalComments { get; set; }
		public ICollection<ProposalReplyData> ProposalReplies { get; set; }
		public ICollection<ProposalEventInfoData> ProposalEvents { get; set; }
		public ICollection<ProposalBreakdownStructureFollowerData> PBSFollowers { get; set; }
		public ICollection<ProposalBreakdownStructureCommentData> PBSComments { get; set; }
		public ICollection<ProposalBreakdownStructureReplyData> PBSReplies { get; set; }
		public ICollection<ProposalBreakdownStructureEventInfoData> PBSEvents { get; set; }
		public ICollection<TaskFollowerData> TaskFollowers { get; set; }
		public ICollection<TaskCommentData> TaskComments { get; set; }
		public ICollection<TaskReplyData> TaskReplies { get; set; }
		public ICollection<TaskEventInfoData> TaskEvents { get; set; }
        public ICollection<NotificationData> Notifications { get; set; }

		public SecurityRoleData SecurityRole { get; set; }
		public UserTaggableData TaggableUser { get; set; }
        public ICollection<WorkflowStepAssociatedUserData> WorkflowAssociatedUsers { get; set; }
		public ICollection<WorkflowPBSAssociatedUserOverrideData> WorkflowPBSAssociatedUserOverrides { get; set; }
		public ICollection<WorkflowTaskAssociatedUserOverrideData> WorkflowTaskAssociatedUserOverrides { get; set; }
        public ICollection<WorkflowAdminData> WorkflowAdmins { get; set; }
        public ICollection<EntityLockData> EntityLocks { get; set; }
        public ICollection<ProposalLastAccessData> ProposalLastAccesses { get; set; }
        public ICollection<ProposalLastUpdateData> ProposalLastUpdates { get; set; }
        public ICollection<PersistedGrantData> Grants { get; set; }
	}
}
