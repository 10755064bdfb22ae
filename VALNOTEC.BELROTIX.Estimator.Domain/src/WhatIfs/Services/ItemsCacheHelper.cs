/*
 * Per-key cache of item lists with two ways to fill it. Get fetches a single key on demand through
 * GetItems. Load pulls every item under a parent through GetAllItems and buckets them by
 * GetTargetKey. Once Load has run, Get stops fetching and answers only from the cache.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
	public abstract class ItemsCacheHelper<TKey, TCacheItem>
	{
		private bool cacheLoaded;
		private Dictionary<TKey, IEnumerable<TCacheItem>> cache;

		protected abstract Task<IEnumerable<TCacheItem>> GetItems(TKey targetId);
		protected abstract TKey GetTargetKey(TCacheItem item);
		protected abstract Task<IEnumerable<TCacheItem>> GetAllItems(TKey parentId);

		public ItemsCacheHelper()
		{
			cache = new Dictionary<TKey, IEnumerable<TCacheItem>>();
			cacheLoaded = false;

		}

		public async Task<IEnumerable<TCacheItem>> Get(TKey targetId)
		{
			await CacheItems(targetId);
			if (cache.ContainsKey(targetId))
			{
				return cache[targetId];
			}
			// A key that is still absent, for example after a bulk load, yields a new empty list
			// rather than null.
			return new List<TCacheItem>();
		}

		async Task CacheItems(TKey targetId)
		{
			if (cache.ContainsKey(targetId) == false && cacheLoaded == false)
			{
				var result = await GetItems(targetId);
				cache.Add(targetId, result);
			}
		}

		public async Task Load(TKey parentId)
		{
			await CacheAllItems(parentId);
		}

		async Task CacheAllItems(TKey parentId)
		{
			var result = await GetAllItems(parentId);
			var grouped = result.GroupBy(a => GetTargetKey(a));
			foreach (var group in grouped)
			{
				// Load must run once and before any Get of the same keys, because Dictionary.Add
				// throws on a key that is already cached.
				cache.Add(group.Key, group);
			}
			cacheLoaded = true;
		}
	}
}
