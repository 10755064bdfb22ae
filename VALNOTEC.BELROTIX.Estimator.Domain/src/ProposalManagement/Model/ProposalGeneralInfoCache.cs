/*
 * Keeps ProposalGeneralInfo instances in an in-memory dictionary keyed by EntityId, with lookups
 * by key or by predicate over the key/value pairs.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public class ProposalGeneralInfoCache : IProposalGeneralInfoCache
  {
    private IDictionary<EntityId, ProposalGeneralInfo> elements;

    public ProposalGeneralInfoCache()
    {
      elements = new Dictionary<EntityId, ProposalGeneralInfo>();
    }

    public void Add(EntityId id, ProposalGeneralInfo info)
    {
      // Indexer assignment overwrites an entry with the same id instead of throwing; AddRange does
      // the same for each pair.
      elements[id] = info;
    }

    public void AddRange(IEnumerable<KeyValuePair<EntityId, ProposalGeneralInfo>> collection)
    {
      foreach (var element in collection) elements[element.Key] = element.Value;
    }

    public int Count => elements.Count;

    public bool Exists(EntityId id) => elements.ContainsKey(id);

    public bool Any(System.Func<KeyValuePair<EntityId, ProposalGeneralInfo>, bool> predicate) =>
      elements.Any(predicate);

    public ProposalGeneralInfo Find(System.Func<KeyValuePair<EntityId, ProposalGeneralInfo>, bool> predicate)
    {
      var element = elements.FirstOrDefault(predicate);
      // FirstOrDefault yields a default pair with a null key and null value on a miss, and
      // comparing against that default turns the miss into a null return.
      if (!element.Equals(default(KeyValuePair<EntityId, ProposalGeneralInfo>)))
      {
        return element.Value;
      }

      return null;
    }

    public IEnumerable<ProposalGeneralInfo> Elements => elements.Values;

    public void Clear()
    {
      elements.Clear();
    }

    /// <summary>
    /// Unlike Find, this throws KeyNotFoundException for an unknown id, so call Exists first when
    /// the id may be absent.
    /// </summary>
    public ProposalGeneralInfo this[EntityId id] => elements[id];
  }
}
