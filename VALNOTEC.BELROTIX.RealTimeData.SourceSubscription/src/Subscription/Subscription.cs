/*
 * Ties a data source and a target id to a set of subscribers, which are added and removed by
 * socket. GetSubscribers can leave out one session. Equality and hashing use Source and TargetId,
 * so subscriptions can be matched by those two values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription
{
    public class Subscription : IEquatable<Subscription>
    {
        /// <summary>
        /// Invoked after every RemoveSubscriber call, with this subscription as sender, whether or
        /// not a subscriber was actually removed.
        /// </summary>
        public EventHandler OnSubscriberRemoved;

        public Subscription(RealTimeDataSource source, string targetId)
        {
            Source = source;
            Subscribers = new SubscriberManager();
            TargetId = targetId;
        }

        public RealTimeDataSource Source { get; private set; }
        public string TargetId { get; private set; }
        public SubscriberManager Subscribers { get; private set; }

        public bool AddSubscriber(Socket item, Guid? sessionId)
        {
            var subscriber = new Subscriber(item, sessionId);
            // A socket that is already present counts as success, and its stored session id is
            // kept rather than replaced by sessionId.
            if (Subscribers.Contains(subscriber))
            {
                return true;
            }

            return this.Subscribers.Add(subscriber);
        }

        public bool RemoveSubscriber(Socket item)
        {
            bool result = this.Subscribers.Remove(item);
            OnSubscriberRemoved?.Invoke(this, EventArgs.Empty);
            return result;
        }

        public IEnumerable<Subscriber> GetSubscribers(Guid? exceptSessionId)
        {
            if (!GuidUtils.HasValue(exceptSessionId))
            {
                return this.Subscribers;
            }

            // This query is deferred, and subscribers with a null SessionId are kept, because null
            // never equals a value.
            return this.Subscribers.Where(s => s.SessionId != exceptSessionId);
        }

        public override string ToString()
        {
            return Source.Name + ":" + TargetId;
        }

        public override int GetHashCode()
        {
            // A null TargetId falls back to the source's hash alone, and Equals still matches two
            // such subscriptions because == treats two nulls as equal.
            if (TargetId == null)
            {
                return Source.GetHashCode();
            }

            return HashHelper.Combine(Source.GetHashCode(), TargetId.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Subscription);
        }

        public bool Equals(Subscription other)
        {
            return other != null && this.Source.Equals(other.Source) && this.TargetId == other.TargetId;
        }
    }
}
