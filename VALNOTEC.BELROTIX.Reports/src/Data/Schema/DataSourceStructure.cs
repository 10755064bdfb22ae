/*
 * Models a report data source as a graph of groups: each group descriptor maps to the list of
 * child collection groups nested under it, and one group is marked as the top. Subclasses fill the
 * map in LoadCore; Load runs it and then requires that a top group was set and at least one group
 * exists. A group must be added before it can be made top, while AddCollection adds a missing
 * parent on its own.
 */
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Reports.Descriptors;
using VALNOTEC.BELROTIX.Reports.Descriptors.Fields;
using VALNOTEC.BELROTIX.Reports.Descriptors.Groups;

namespace VALNOTEC.BELROTIX.Reports.Data.Schema
{
    /// <summary>
    /// Report error raised from the schema source; the message-only constructor uses the Integrity
    /// code.
    /// </summary>
    public class DataSourceStructureException : ReportException
    {
        public DataSourceStructureException(ReportErrorCode code, string message) : base(code, ReportErrorSource.Schema, message)
        {
        }
        public DataSourceStructureException(string message) : this(ReportErrorCode.Integrity, message)
        {
        }
    }

    public class DataSourceStructure
    {
        public DataSourceStructure(string name)
        {
            Name = name;
            Structure = new Dictionary<DataGroupDescriptor, List<DataGroupDescriptor>>();
            TopGroup = null;
        }
        public string Name { get; }
        public DataGroupDescriptor TopGroup { get; private set; }
        public Dictionary<DataGroupDescriptor, List<DataGroupDescriptor>> Structure { get; }

        public void Load(IDataContext context)
        {
            LoadCore(context);
            if (TopGroup == null)
                throw new DataSourceStructureException("Top group must be set.");
            if (Structure.Count < 1)
                throw new DataSourceStructureException("Cannot create emptu data structure.");
        }
        
        /// <summary>
        /// Empty by default, so loading a base instance fails the top-group check unless groups and
        /// a top were added beforehand.
        /// </summary>
        protected virtual void LoadCore(IDataContext context)
        {
        }

        protected bool Contains(DataGroupDescriptor group)
        {
            if (group == null)
                return false;
            return Structure.ContainsKey(group);
        }

        /// <summary>
        /// Returns the key of the first entry whose name matches by StringUtils.IsMatch. With no
        /// match, FirstOrDefault yields a default pair whose Key is null.
        /// </summary>
        protected DataGroupDescriptor FindGroup(string name)
        {
            return  Structure.FirstOrDefault(g =>
            {
                return StringUtils.IsMatch(g.Key.Name, name);
            }).Key;   
        }

        public void AddGroup(DataGroupDescriptor group)
        {
            // A null group is rejected with NullReferenceException. A group already present is
            // left alone, so its existing children are kept.
            if (group == null )
                throw new System.NullReferenceException();
            if (Contains(group))
                return;
            Structure.Add(group, new List<DataGroupDescriptor>());
        }

        public void SetTopGroup(DataGroupDescriptor group)
        {
            // The group has to be added first, or NotFound is thrown.
            if (!Structure.ContainsKey(group))
                throw new DataSourceStructureException(ReportErrorCode.NotFound, "Group not found in structure.");
            TopGroup = group;
        }

        public List<DataGroupDescriptor> GetCollections(string name)
        {
            var target = FindGroup(name);
            return GetCollections(target);
        }

        /// <summary>
        /// An unknown or null group yields a new empty list that is not kept in the map. A known
        /// group returns the stored list itself, so adding to it changes the structure.
        /// </summary>
        public List<DataGroupDescriptor> GetCollections(DataGroupDescriptor target)
        {
            if (target == null || !Contains(target))
                return new List<DataGroupDescriptor>();
            return Structure[target];
        }

        public void AddCollection(DataGroupDescriptor target, DataGroupDescriptor collection)
        {
            if (!Contains(target))
                AddGroup(target);
            // Only the parent is registered as a key; the child is appended without being added as
            // a group of its own.
            Structure[target].Add(collection);
        }

        /// <summary>
        /// Merges every group and link of source into this structure, then hangs source's top group
        /// under target. Example: merging a source with top A and link A→B under T adds keys A and
        /// B, the link A→B and the link T→A.
        /// </summary>
        public void AddCollection(DataGroupDescriptor target, DataSourceStructure source)
        {
            if (!Contains(target))
                AddGroup(target);
            foreach (var pair in source.Structure)
            {
                AddGroup(pair.Key);
                foreach (var item in pair.Value)
                {
                    if (!Contains(item))
                        AddGroup(item);
                    AddCollection(pair.Key, item);
                }
            }
            AddCollection(target, source.TopGroup);
        }

        /// <summary>
        /// Returns the first enumerated group with no child collections, or null when every group
        /// has children or the map is empty.
        /// </summary>
        public DataGroupDescriptor GetLastChild()
        {
            return Structure.Where(g => g.Value.Count == 0)
                .Select(g => g.Key)
                .FirstOrDefault();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
