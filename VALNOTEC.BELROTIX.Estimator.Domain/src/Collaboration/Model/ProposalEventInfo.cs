using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using CTE = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model {
    /// <summary>
    /// Proposal Event Information
    /// </summary>
    public sealed class ProposalEventInfo : EventInfo {
        /// <summary>
        /// Private, so only the nested Factory builds instances.
        /// </summary>
        private ProposalEventInfo(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp) : base(id, activityFeed, user, data, timestamp)
        {            
        }

        /// <summary>
        /// Activity type
        /// </summary>
        public override ActivityType ActivityType => ActivityType.Proposal;
 
        /// <summary>
        /// Deletes the specified event information
        /// </summary>
        /// <param name="eventInfo">The event information to delete</param>
        /// <param name="onDelete">The delegate to execute if the entity is not null</param>
        /// <exception cref="ArgumentNullException">The event info cannot be null;eventInfo</exception>
        public static void Delete(ProposalEventInfo eventInfo, Action<ProposalEventInfo> onDelete)
        {
            // Checked before the callback, so onDelete never receives null.
            if (eventInfo == null)
            {
                throw new ArgumentNullException(nameof(eventInfo));
            }

            // onDelete may be null and runs first. The deleted event is recorded afterwards, so a
            // callback that throws leaves no deleted event.
            onDelete?.Invoke(eventInfo);
            eventInfo.Record(new ProposalEventInfoDeleted(eventInfo));
        }

        /// <summary>
        /// Proposal Events Factory
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Creates an instance of a Proposal Event Information type
            /// </summary>
            /// <param name="id">The event information ID</param>
            /// <param name="activityFeed">The project ID</param>
            /// <param name="user">The user information</param>
            /// <param name="data">The even data</param>
            /// <param name="timestamp">The zoned timestamp when the event was created</param>
            /// <returns>A new instance of the Proposal Event Information</returns>
            public static ProposalEventInfo Create(EntityId id, EntityId activityFeed, UserInfo user, IEventData data, ZoneTimestamp timestamp)
            {
                var eventInfo = new ProposalEventInfo(id, activityFeed, user, data, timestamp);
                // Recorded before returning, so the caller always gets an instance that already
                // holds its created event.
                eventInfo.Record(new CTE.ProposalEventInfoCreated(eventInfo));
                return eventInfo;
            }

            /// <summary>
            /// Creates a Proposal event information instance from a snapshot
            /// </summary>
            /// <param name="snapshot">The snapshot to be converted</param>
            /// <returns>A new instance of the Proposal event info</returns>
            public static ProposalEventInfo CreateFrom(EventInfoSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // Without a stored user ID, the name-only UserInfo overload is used instead of
                // passing a null ID.
                var userInfo = snapshot.User.HasValue ? new UserInfo(snapshot.User.Value, (StandardName)snapshot.UserName)
                                                        : new UserInfo((StandardName)snapshot.UserName);
                // Unlike Factory.Create, no created event is recorded here, so restoring a stored
                // record does not announce it as new.
                return new ProposalEventInfo((EntityId)snapshot.Id, (EntityId)snapshot.ActivityFeed, userInfo,
                                             snapshot.Data, snapshot.Timestamp);
            }
        }
    }
}
