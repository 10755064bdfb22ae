/*
 * Workflow aggregate root that ties a proposal to a link type and a set of admin users. A new one
 * is built through Factory.Create, and one is rebuilt from a persisted WorkflowSnapshot through
 * Factory.CreateFrom; neither records an event. GetSnapshot turns the aggregate back into a
 * snapshot. UpdateLinkType and UpdateUsers do nothing when the value is unchanged and otherwise
 * record domain events that carry the previous value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class Workflow : AggregateRoot
    {
        #region Constructors

        /// <summary>
        /// Private, so instances come only through Factory. A null proposal throws, while null
        /// admins become an empty sequence so that AdminUsers is not null after construction.
        /// </summary>
        Workflow(
            EntityId id,
            EntityId proposal,
            WorkflowLinkType linkType,
            IEnumerable<WorkflowAdmin> adminUsers)
            : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));
            this.linkType = linkType;
            this.adminUsers = adminUsers ?? Enumerable.Empty<WorkflowAdmin>();
        }

        #endregion

        #region Type

        public static class Factory
        {
            #region Factory methods

            public static Workflow Create(
                EntityId id,
                EntityId proposal,
                WorkflowLinkType linkType,
                IEnumerable<WorkflowAdmin> adminUsers) =>
                new Workflow(id, proposal, linkType, adminUsers);

            /// <summary>
            /// Copies each admin user id from the snapshot into a new WorkflowAdmin. A null admin
            /// list in the snapshot yields a workflow with no admins, and no event is recorded.
            /// </summary>
            public static Workflow CreateFrom(WorkflowSnapshot snapshot)
            {
                var adminUsers = new List<WorkflowAdmin>();
                if (snapshot.AdminUsers != null)
                    foreach (var a in snapshot.AdminUsers)
                        adminUsers.Add(new WorkflowAdmin(a.User));

                return new Workflow(
                    snapshot.Id,
                    snapshot.Proposal,
                    snapshot.LinkType,
                    adminUsers);
            }

            #endregion
        }

        #endregion

        #region Properties

        private EntityId proposal;
        public EntityId Proposal => proposal;

        private WorkflowLinkType linkType;
        public WorkflowLinkType LinkType => linkType;

        /// <summary>
        /// Records the link type change first. Switching to Disabled also records
        /// WorkflowDisabled, so listeners see both events in that order.
        /// </summary>
        public void UpdateLinkType(WorkflowLinkType linkType)
        {
            // An unchanged link type returns here, so neither event is recorded.
            if (this.linkType == linkType)
                return;

            var oldCurrencLinkType = this.linkType;
            this.linkType = linkType;

            Record(new WorkflowLinkTypeUpdated(this, oldCurrencLinkType));
            if (linkType == WorkflowLinkType.Disabled)
                Record(new WorkflowDisabled(this));
        }

        private IEnumerable<WorkflowAdmin> adminUsers;
        public IEnumerable<WorkflowAdmin> AdminUsers => adminUsers;

        public void UpdateUsers(IEnumerable<WorkflowAdmin> users)
        {
            // Treats the sets as equal when the counts match and no current admin is missing from
            // the new list; for example, current [A,B] against new [B,A] returns early and records
            // nothing.
            if (this.AdminUsers.Count() == users.Count() && !this.AdminUsers.Except(users).Any())
                return;

            // The previous sequence is captured before the field is replaced, so
            // WorkflowAdminsUpdated can carry it.
            var oldUsers = this.AdminUsers;

            this.adminUsers = users ?? Enumerable.Empty<WorkflowAdmin>();

            Record(new WorkflowAdminsUpdated(this, oldUsers));
        }

        #endregion

        #region Snapshot

        /// <summary>
        /// Flattens the value objects to their raw Value and materialises the admins into a new
        /// list, so the snapshot does not hold the aggregate's own sequence.
        /// </summary>
        public WorkflowSnapshot GetSnapshot() => new WorkflowSnapshot
        {
            Id = this.id.Value,
            Proposal = this.proposal.Value,
            LinkType = this.LinkType,
            AdminUsers = this.adminUsers.Select(a => new WorkflowAdminSnapshot
            {
                User = a.User.Value
            }).ToList(),
        };

        #endregion
    }
}
