/*
 * In-memory map of users keyed by EntityId, filled by Add or AddRange and read by key, by
 * predicate or as a whole. Writes overwrite, so a repeated id keeps the last user given for it.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model {
    public class UserCache : IUserCache {
        private IDictionary<EntityId, User> elements;

        public UserCache() {
            this.elements = new Dictionary<EntityId, User>();
        }

        public void Add(EntityId id, User info) {

            // Uses the indexer instead of Dictionary.Add, so a duplicate id replaces the entry
            // instead of throwing.
            elements[id] = info;
        }

        public void AddRange(IEnumerable<KeyValuePair<EntityId, User>> collection) {
            foreach(var kvp in collection) {
                elements[kvp.Key] = kvp.Value;
            }
        }

        public int Count { get { return this.elements.Count; } }

        public bool Exists(EntityId id) {
            return elements.ContainsKey(id);
        }

        public bool Any(Func<KeyValuePair<EntityId, User>, bool> predicate) {
            return this.elements.Any(predicate);
        }

        /// <summary>
        /// Returns the user of the first matching entry in dictionary order, or null when nothing
        /// matches.
        /// </summary>
        public User Find(Func<KeyValuePair<EntityId, User>, bool> predicate) {
            var kvp = elements.FirstOrDefault(predicate);

            return kvp.Equals(default(KeyValuePair<Guid, User>)) ? null : kvp.Value;
        }
        /// <summary>
        /// Dictionary.Values is a live view, so users added or cleared later show up in an
        /// enumeration obtained earlier.
        /// </summary>
        public IEnumerable<User> Elements { get { return this.elements.Values; } }

        public void Clear() {
            this.elements.Clear();
        }

        /// <summary>
        /// A missing id throws KeyNotFoundException; call Exists first when the id may be absent.
        /// </summary>
        public User this[EntityId id] {
            get {
                return this.elements[id];
            }
        }
    }
}
