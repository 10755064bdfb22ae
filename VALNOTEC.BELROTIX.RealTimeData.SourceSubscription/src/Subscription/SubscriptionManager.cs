/*
 * Tracks one Subscription per source and target pair in a table shared app-wide. Subscribe creates
 * subscriptions through GetOrAddSubscription, while the outgoing service only looks them up. Each
 * stored subscription is dropped once its last subscriber is removed, through an event handler
 * attached in Add.
 */
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription
{
    public sealed class SubscriptionManager
    {
        /// <summary>
        /// Keyed by the Subscription itself; a lookup by pair scans all values one by one in Find.
        /// </summary>
        private ConcurrentDictionary<Subscription, Subscription> items;

        private readonly object getOrAddLock = new object();

        public SubscriptionManager()
        {
            items = new ConcurrentDictionary<Subscription, Subscription>();
        }

        public IEnumerable<Subscription> Items
            => items.Values;

        /// <summary>
        /// The lookup and the add run under one lock, so concurrent callers for the same pair
        /// share the single stored Subscription.
        /// </summary>
        public Subscription GetOrAddSubscription(RealTimeDataSource source, string targetId)
        {
            lock (getOrAddLock)
            {
                Subscription result = GetSubscription(source, targetId);
                if (result == null)
                {
                    result = new Subscription(source, targetId);
                    Add(result);
                }
                return result;
            }
        }

        public Subscription GetSubscription(RealTimeDataSource source, string targetId)
        {
            return Find(source, targetId);
        }

        public void Add(Subscription item)
        {

            // The handler is attached only when the item was actually inserted, so adding the same
            // item twice does not attach it twice.
            if (items.TryAdd(item, item))
                item.OnSubscriberRemoved += OnSubscriberRemoved;
        }

        public void Remove(Subscription item)
        {
            Subscription removedItem = null;
            if (items.TryRemove(item, out removedItem))
                removedItem.OnSubscriberRemoved -= OnSubscriberRemoved;
        }

        private void OnSubscriberRemoved(object sender, EventArgs e)
        {
            Subscription subscription = sender as Subscription;
            if (subscription == null)
                return;
            // An empty subscription is removed, so the next subscribe for the pair creates a new
            // one.
            if (!subscription.Subscribers.Any())
            {
                Remove(subscription);
            }
        }

        /// <summary>
        /// Drops the subscription for the pair, if there is one, and detaches its handler.
        /// </summary>
        public void OnSourceRemoved(RealTimeDataSource source, string targetId)
        {
            var subscription = GetSubscription(source, targetId);
            if (subscription != null)
                Remove(subscription);
        }

        /// <summary>
        /// When nothing matches, FirstOrDefault yields a default pair whose Value is null.
        /// </summary>
        private Subscription Find(RealTimeDataSource source, string targetId)
            => items.FirstOrDefault(i => i.Value.Source.Equals(source) && i.Value.TargetId == targetId).Value;
    }
}
