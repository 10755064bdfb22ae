using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using CTE = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model {
    /// <summary>
    /// Proposal Breakdown Structure Event Information
    /// </summary>
    public sealed class ProposalBreakdownStructureEventInfo : EventInfo {
        /// <summary>
        /// Private, so instances come only from the nested Factory. All five values go to the base
        /// class unchanged.
        /// </summary>
        private ProposalBreakdownStructureEventInfo(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp) : base(id, activityFeed, user, data, timestamp)
        {            
        }

        /// <summary>
        /// Activity type
        /// </summary>
        public override ActivityType ActivityType => ActivityType.PBS;
 
        /// <summary>
        /// Deletes the specified event information
        /// </summary>
        /// <param name="eventInfo">The event information to delete</param>
        /// <param name="onDelete">The delegate to execute if the entity is not null</param>
        /// <exception cref="ArgumentNullException">The event info cannot be null;eventInfo</exception>
        public static void Delete(ProposalBreakdownStructureEventInfo eventInfo, Action<ProposalBreakdownStructureEventInfo> onDelete)
        {
            // Checked before the callback, so onDelete never receives null.
            if (eventInfo == null)
            {
                throw new ArgumentNullException(nameof(eventInfo));
            }

            // The callback runs before the deleted event is recorded. A null callback is skipped
            // and the event is still recorded, but a callback that throws stops the event from
            // being recorded.
            onDelete?.Invoke(eventInfo);
            eventInfo.Record(new ProposalBreakdownStructureEventInfoDeleted(eventInfo));
        }

        /// <summary>
        /// Proposal Breakdown Structure Events Factory
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Creates an instance of a Proposal Breakdown Structure Event Information type
            /// </summary>
            /// <param name="id">The event information ID</param>
            /// <param name="activityFeed">The project ID</param>
            /// <param name="user">The user information</param>
            /// <param name="data">The even data</param>
            /// <param name="timestamp">The zoned timestamp when the event was created</param>
            /// <returns>A new instance of the Proposal Breakdown Structure Event Information</returns>
            public static ProposalBreakdownStructureEventInfo Create(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp)
            {
                var eventInfo = new ProposalBreakdownStructureEventInfo(id, activityFeed, user, data, timestamp);
                // Every record made through Create already holds its created event when it is
                // returned.
                eventInfo.Record(new CTE.ProposalBreakdownStructureEventInfoCreated(eventInfo));
                return eventInfo;
            }

            /// <summary>
            /// Creates a Proposal Breakdown Structure event information instance from a snapshot
            /// </summary>
            /// <param name="snapshot">The snapshot to be converted</param>
            /// <returns>A new instance of the Proposal Breakdown Structure event info</returns>
            public static ProposalBreakdownStructureEventInfo CreateFrom(EventInfoSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // Rebuilding from a snapshot records no created event, unlike Factory.Create, so
                // loading a stored record does not announce it as new. A snapshot without a user
                // ID gives a UserInfo with a null ID and the stored name.
                return new ProposalBreakdownStructureEventInfo((EntityId)snapshot.Id, (EntityId)snapshot.ActivityFeed, new UserInfo(snapshot.User.HasValue ? (EntityId)snapshot.User.Value : null, (StandardName)snapshot.UserName), snapshot.Data, snapshot.Timestamp);
            }
        }
    }
}
