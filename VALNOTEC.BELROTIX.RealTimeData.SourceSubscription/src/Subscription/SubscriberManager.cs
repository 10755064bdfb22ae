/*
 * Holds one subscription's subscribers in a concurrent dictionary keyed by Guid, with lookups and
 * removals by subscriber or by socket.
 */
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription
{
    public class SubscriberManager : IEnumerable<Subscriber>
    {
        public SubscriberManager()
        {
            Subscribers = new ConcurrentDictionary<System.Guid, Subscriber>();
        }

        /// <summary>
        /// A socket is looked up by its own Id in the same dictionary, so it is found only when its
        /// subscriber was stored under that Id.
        /// </summary>
        public bool Contains(Socket item)
            => Contains(item.Id);
        public bool Contains(Subscriber item)
            => Contains(item.Id);

        private bool Contains(System.Guid id)
            => Subscribers.ContainsKey(id);

        public bool Add(Subscriber item)
        {
            // An Id already present counts as success; TryAdd returns false only if another thread
            // added the same Id in between.
            if (Subscribers.ContainsKey(item.Id))
                return true;
            return Subscribers.TryAdd(item.Id, item);
        }

        public bool Remove(Socket item)
            => Remove(item.Id);
        public bool Remove(Subscriber item)
            => Remove(item.Id);

        private bool Remove(System.Guid id)
        {
            Subscriber subscriber = null;
            return Subscribers.TryRemove(id, out subscriber);
        }

        public ConcurrentDictionary<System.Guid, Subscriber> Subscribers { get; private set; }

        /// <summary>
        /// Enumerates a snapshot of Values, so adds and removes during a loop do not disturb it.
        /// </summary>
        public IEnumerator<Subscriber> GetEnumerator()
            => Subscribers.Values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator()
            => Subscribers.Values.GetEnumerator();
    }
}
