/*
 * Keeps a summary field map as a tree of selections. Each Node holds the selected values of one
 * field, and each selected value keys a NodeList of nodes for the related fields beneath it.
 * UpdateContent builds the tree from flat parent-linked records, and PushContent writes it back
 * the same way. The Process… methods reshape the tree when a field's base field, related fields,
 * values or title table change, and some of them record undo commands in a transaction. Helper
 * reads and edits the selection along one path, chosen by a value provider that supplies each base
 * field's value. AllValuesSelected flags are recomputed bottom-up after changes, so a parent shows
 * whether its whole subtree is selected.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;
using ValueProvider = System.Func<VALNOTEC.ProPricer.Model.SummaryFieldDefinition, VALNOTEC.ProPricer.Model.General.ISummaryFieldValue?>;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers;

public sealed partial class SummaryFieldMapDataBuffer : BODataBuffer
{
    /// <summary>
    /// Compares values by reference identity, because == on an interface type does not call an
    /// overridden Equals. The null key, used as a selectable entry of its own, equals only null and
    /// hashes to 0.
    /// </summary>
    private class ValueComparer : EqualityComparer<ISummaryFieldValue?>
    {
        public static readonly ValueComparer Instance = new();

        private ValueComparer() { }

        public override bool Equals(ISummaryFieldValue? x, ISummaryFieldValue? y)
        {
            return x == y;
        }
        public override int GetHashCode(ISummaryFieldValue? obj)
        {
            return obj?.GetHashCode() ?? 0;
        }
    }

    [DebuggerDisplay($"{{{nameof(ToString)}(),nq}}")]
    private class Node
    {
        public readonly SummaryFieldDefinition Field;
        /// <summary>
        /// Keys are the selected values of Field, the null key included. Each key maps to the nodes
        /// of the related fields selected under that value, or to NodeList.Empty when SelectValue
        /// finds the field has no related fields.
        /// </summary>
        public MapBuffer<ISummaryFieldValue?, NodeList> SelectedValues;
        /// <summary>
        /// Link to the next sibling in the NodeList that owns this node.
        /// </summary>
        public Node? Next;
        public bool AllValuesSelected;  // field values and / or related fields

        public Node(SummaryFieldDefinition field)
        {
            Field = field;
            SelectedValues = new MapBuffer<ISummaryFieldValue?, NodeList>(ValueComparer.Instance);
        }
        /// <summary>
        /// Copies the value map. When the field has related fields, the NodeList under each value
        /// is cloned as well, so the copy shares no nodes with the source. Otherwise the lists are
        /// not cloned.
        /// </summary>
        private Node(Node source)
        {
            Field = source.Field;
            SelectedValues = source.SelectedValues.Clone();
            AllValuesSelected = source.AllValuesSelected;
            if (!Field.HasRelated())
                return;
            for (int i = 0; i < SelectedValues.Count; i++)
                SelectedValues.SetValueAt(i, SelectedValues.GetAt(i).Value.Clone());
        }
        public Node Clone() => new(this);

        public Node? Find(ISummaryFieldValue? value, SummaryFieldDefinition field)
        {
            return SelectedValues.TryGetValue(value, out var nodes) ? nodes.Find(field) : null;
        }
        /// <summary>
        /// NodeList is a struct, so GetAt returns a copy. If FindOrAdd had to create the head of an
        /// empty list, the changed copy is stored back so the map sees the new node. For a value
        /// not yet present, a fresh list headed by the field node is added and then looked up
        /// again.
        /// </summary>
        public Node FindOrAdd(ISummaryFieldValue? value, SummaryFieldDefinition field)
        {
            if (SelectedValues.IndexOfKey(value) is int index && index >= 0)
            {
                var nodes = SelectedValues.GetAt(index).Value;
                var head = nodes.Head;
                var node = nodes.FindOrAdd(field);
                if (nodes.Head != head)
                    SelectedValues.SetValueAt(index, nodes);
                return node;
            }
            else
            {
                SelectedValues.Add(value, new NodeList { Head = new(field) });
                return Find(value, field)!;
            }
        }

        // gets all possible values for all related fields
        public bool SelectAllValues()
        {
            // Returns false without touching anything if the node is already fully selected, so
            // callers can stop propagating upward.
            if (AllValuesSelected)
                return false;

            // The null key is part of a full selection. MaxSelectedValueCount counts it as the
            // extra 1 next to the field's values.
            SelectValue(null);
            foreach (var v in Field.ValuesInternal.ItemsCore())
                SelectValue(v);
            AllValuesSelected = true;
            return true;
        }
        /// <summary>
        /// Without related fields the value maps to an empty list. With related fields, the node of
        /// every related field under the value is created if needed and fully selected, which
        /// recurses down the whole related-field hierarchy.
        /// </summary>
        public void SelectValue(ISummaryFieldValue? value)
        { 
            if (!Field.HasRelated())
                SelectedValues[value] = NodeList.Empty;
            else foreach (var field in Field.RelatedFields)
                FindOrAdd(value, field).SelectAllValues();
        }
        /// <summary>
        /// Largest number of keys a node can hold: every value of the collection plus the null key.
        /// Example: 3 values give 4, or 3 when valueDeleting is set. Another collection can be
        /// passed in place of Field.ValuesInternal, as the title-table change does with the new
        /// titles.
        /// </summary>
        public int MaxSelectedValueCount(ICoreCollection<ISummaryFieldValue?>? values = null, bool valueDeleting = false)
        {
            return 1 + (values ?? Field.ValuesInternal).Count - (valueDeleting ? 1 : 0);
        }
        /// <summary>
        /// Number of related nodes a fully selected value must carry, one per related field, less
        /// one while a related field is being deleted.
        /// </summary>
        public int MaxRelatedNodeCount(bool relatedFieldDeleting = false)
        {
            return Field.RelatedFields.Count - (relatedFieldDeleting ? 1 : 0);
        }
        /// <summary>
        /// Flips the flag only when it disagrees with the computed state, and returns true only
        /// then. Callers use a true result to keep walking up and recomputing the parent nodes.
        /// </summary>
        public bool UpdateAllValuesSelected(ICoreCollection<ISummaryFieldValue?>? values = null, bool valueDeleting = false, bool relatedFieldDeleting = false)
        {
            if (AllValuesSelected == AllValuesSelectedCore(values, valueDeleting, relatedFieldDeleting))
                return false;
            AllValuesSelected = !AllValuesSelected;
            return true;
        }
        /// <summary>
        /// Fully selected means two things. The node holds the maximum number of keys, and, when it
        /// has related fields, every key carries exactly that many related nodes, each itself
        /// flagged. Example: 2 values and 2 related fields need 3 keys, each with two flagged
        /// related nodes; one unflagged related node makes it false.
        /// </summary>
        public bool AllValuesSelectedCore(ICoreCollection<ISummaryFieldValue?>? values = null, bool valueDeleting = false, bool relatedFieldDeleting = false)
        {
            if (SelectedValues.Count != MaxSelectedValueCount(values, valueDeleting))
                return false;

            var relatedNodeCount = MaxRelatedNodeCount(relatedFieldDeleting);
            if (relatedNodeCount == 0)
                return true;

            foreach (var nodes in SelectedValues.Values)  // related nodes
            {
                int nodeCount = 0;
                for (var n = nodes.Head; n != null; n = n.Next)
                {
                    if (!n.AllValuesSelected)
                        return false;   // related node not selected
                    nodeCount++;        // count selected related nodes
                }
                if (nodeCount != relatedNodeCount)
                    return false;       // number of selected related nodes not equal to max required
            }
            return true;
        }

        /// <summary>
        /// Structural comparison: same field, same flag, same number of keys, and for each key a
        /// matching related list. NodeList.DataEquals matches nodes by field, so sibling order is
        /// ignored.
        /// </summary>
        public bool DataEquals(Node? other)
        {
            if (other is null || Field != other.Field)
                return false;
            if (AllValuesSelected != other.AllValuesSelected)
                return false;
            if (SelectedValues.Count != other.SelectedValues.Count)
                return false;

            using var current = SelectedValues.GetEnumerator();
            while (current.MoveNext())
            {
                var entry = current.Current;
                if (!other.SelectedValues.TryGetValue(entry.Key, out var nodes2) || !entry.Value.DataEquals(nodes2))
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            return $"{Field.Name} Selected: {SelectedValues.Count} All:{AllValuesSelected}";
        }
    }
    /// <summary>
    /// A node together with the route to it. Parent is the path to the base node, and Slot is the
    /// index of the base value in the parent's SelectedValues under which Node sits. A root path
    /// has no parent.
    /// </summary>
    private class NodePath
    {
        public readonly NodePath? Parent;
        public readonly int Slot;
        public readonly Node Node;

        public SummaryFieldDefinition Field => Node.Field;
        /// <summary>
        /// Returned by ref so that writes through the path change the node itself.
        /// </summary>
        public ref MapBuffer<ISummaryFieldValue?, NodeList> SelectedValues => ref Node.SelectedValues;
        public ref bool AllValuesSelected => ref Node.AllValuesSelected;

        public NodePath(Node node) => Node = node;
        private NodePath(NodePath parent, int slot, Node node)
        {
            Parent = parent;
            Slot = slot;
            Node = node;
        }

        /// <summary>
        /// Extends the path by one level: looks up value in this node's map, then field in the list
        /// stored under it. Returns null if either is missing.
        /// </summary>
        public NodePath? Find(ISummaryFieldValue? value, SummaryFieldDefinition field)
        {
            if (SelectedValues.IndexOfKey(value) is int slot && slot >= 0 &&
                SelectedValues.GetAt(slot).Value.Find(field) is Node node)
                return new(this, slot, node);
            else
                return null;
        }
        /// <summary>
        /// Like Node.FindOrAdd, but keeps the slot of the value, so Match can later read the base
        /// value back from the parent.
        /// </summary>
        public NodePath FindOrAdd(ISummaryFieldValue? value, SummaryFieldDefinition field)
        {
            int slot = SelectedValues.IndexOfKey(value);  // get possibly negative value then substitute with added value slot
            Node node;
            if (slot < 0)
            {
                // Add returns the index of the new entry, which becomes the slot.
                slot = SelectedValues.Add(value, new NodeList { Head = node = new(field) });
            }
            else
            {
                var nodes = SelectedValues.GetAt(slot).Value;
                var head = nodes.Head;
                node = nodes.FindOrAdd(field);
                if (nodes.Head != head)
                    SelectedValues.SetValueAt(slot, nodes);
            }
            return new(this, slot, node);
        }
        /// <summary>
        /// Walks up from this path and checks, for each parent, that the task's value for the
        /// parent's field is the key at the recorded slot. The comparison is by reference. A root
        /// path has no parent and matches any task.
        /// </summary>
        public bool Match(Task task)
        {
            for (var path = this; path.Parent is not null; path = path.Parent)
            {
                if (path.Parent.Field.GetListValue(task) != path.Parent.SelectedValues.GetAt(path.Slot).Key)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Singly linked list of sibling nodes, one node per field, reached through its head. As a
    /// struct it is copied whenever it is read out of a map, so any change to Head must be stored
    /// back with SetValueAt or made through a ref. That is why callers compare heads before and
    /// after an edit.
    /// </summary>
    [DebuggerDisplay($"{{{nameof(ToString)}(),nq}}")]
    private struct NodeList
    {
        public Node? Head;
        public static readonly NodeList Empty = new() { Head = null };

        /// <summary>
        /// Deep copy: each node is cloned in order and relinked, and Node.Clone clones its own
        /// lists, so the result shares no nodes with the source. An empty list returns itself.
        /// </summary>
        public NodeList Clone()
        {
            var head = Head;
            if (head is null)
                return this;
            var node = head.Clone();
            var instance = new NodeList { Head = node };
            while (head.Next is not null)
            {
                node.Next = head.Next.Clone();
                head = head.Next;
                node = node.Next;
            }
            return instance;
        }

        public bool Any()
        {
            return Head is not null;
        }
        public int Count()
        {
            int count = 0;
            for (var head = Head; head is not null; head = head.Next)
                count++;
            return count;
        }
        public IEnumerable<Node> Items()
        {
            var head = Head;
            while (head is not null)
            {
                yield return head;
                head = head.Next;
            }
        }

        public Node? Find(SummaryFieldDefinition field)
        {
            for (var current = Head; current is not null; current = current.Next)
            {
                if (current.Field == field)
                    return current;
            }
            return null;
        }

        public NodePath? FindPath(SummaryFieldDefinition field)
        {
            return Find(field) is Node node ? new(node) : null;
        }
        /// <summary>
        /// Returns the node for field, appending a new node at the tail if none exists. Head
        /// changes only when the list was empty, which is the case callers detect by comparing
        /// heads.
        /// </summary>
        public Node FindOrAdd(SummaryFieldDefinition field)
        {
            if (Head is null)
                return Head = new(field);
            if (Head.Field == field)
                return Head;

            var prev = Head;
            for (var current = prev.Next; current is not null; current = current.Next)
            {
                if (current.Field == field)
                    return current;
                prev = current;
            }
            prev.Next = new(field);
            return prev.Next;
        }
        public NodePath FindOrAddPath(SummaryFieldDefinition field) => new(FindOrAdd(field));

        /// <summary>
        /// Prepends the node, so Head always changes and a copied list has to be stored back.
        /// </summary>
        public void Add(Node node)
        {
            node.Next = Head;
            Head = node;
        }
        /// <summary>
        /// Unlinks node and returns true only when it was the head, which tells the caller the
        /// struct must be stored back. Otherwise it walks Next from the head until it meets node.
        /// </summary>
        public bool Remove(Node node)
        {
            if (node == Head)
            {
                Head = node.Next;
                return true;
            }
            var prev = Head;
            while (prev.Next != node)
                prev = prev.Next;
            prev.Next = node.Next;
            return false;
        }

        /// <summary>
        /// Counts must match first. Then each node is compared with the node of the same field in
        /// other, so sibling order does not matter.
        /// </summary>
        public bool DataEquals(NodeList other)
        {
            if (Count() != other.Count())
                return false;

            var node = Head;
            while (node is not null)
            {
                if (!node.DataEquals(other.Find(node.Field)))
                    return false;
                node = node.Next;
            }
            return true;
        }

        public override string ToString()
        {
            return $"[{string.Join(", ", this.Items().Select(node => node.Field.Name))}]";
        }
    }

    /// <summary>
    /// Undoes a title-table relocation. RelocatedNodes pairs each node with the value map it had
    /// before. UpdatedNodes lists nodes whose AllValuesSelected flipped, so flipping them again
    /// restores them. Execute does nothing once the map is disposed.
    /// </summary>
    private sealed class UndoValueRelocationCommand : UndoCommand<SummaryFieldMap>
    {
        public DequeBuffer<(Node node, MapBuffer<ISummaryFieldValue?, NodeList> held)> RelocatedNodes;
        public DequeBuffer<Node> UpdatedNodes;

        public UndoValueRelocationCommand(SummaryFieldMap target) : base(target)
        {
        }

        public bool IsEmpty() => RelocatedNodes.Count == 0 && UpdatedNodes.Count == 0;

        public override void Execute()
        {
            if (target.IsDisposed())
                return;

            foreach (var (node, held) in RelocatedNodes)
                node.SelectedValues = held;
            foreach (var node in UpdatedNodes)
                node.AllValuesSelected = !node.AllValuesSelected;
        }
    }
    /// <summary>
    /// Undoes ProcessRelatedFieldOrValueDelete: removed value entries are re-added with their held
    /// lists, removed root nodes are prepended again, removed sub-nodes are prepended under their
    /// base value, and flipped flags are flipped back.
    /// </summary>
    private sealed class UndoFieldOrValueDeleteCommand : UndoCommand<SummaryFieldMap>
    {
        public DequeBuffer<Node> RemovedRootNodes;
        public DequeBuffer<(Node node, ISummaryFieldValue? value, Node removed)> RemovedSubNodes;
        public DequeBuffer<(Node node, ISummaryFieldValue? value, NodeList held)> RemovedValues;
        public DequeBuffer<Node> UpdatedNodes;

        public UndoFieldOrValueDeleteCommand(SummaryFieldMap target) : base(target)
        {
        }

        public bool IsEmpty() => RemovedRootNodes.Count == 0 && RemovedSubNodes.Count == 0 && RemovedValues.Count == 0 && UpdatedNodes.Count == 0;

        public override void Execute()
        {
            if (target.IsDisposed())
                return;

            // Value entries are restored first, so the base value entries exist again before
            // sub-nodes are looked up under them with IndexOfKey.
            foreach (var (node, value, held) in RemovedValues)
                node.SelectedValues.Add(value, held);
            foreach (var node in RemovedRootNodes)
                target.DataBuffer.RootNodes.Add(node);
            foreach (var (node, value, removed) in RemovedSubNodes)
            {
                int index = node.SelectedValues.IndexOfKey(value);
                var nodes = node.SelectedValues.GetAt(index).Value;
                nodes.Add(removed);
                // Stored back because nodes is a copy and Add changed its head.
                node.SelectedValues.SetValueAt(index, nodes);
            }
            foreach (var node in UpdatedNodes)
                node.AllValuesSelected = !node.AllValuesSelected;
        }
    }
}

partial class SummaryFieldMapDataBuffer   // SummaryFieldDefinition
{
    /// <summary>
    /// Top-level nodes, for fields with no base field. Every path walk starts here at depth 0.
    /// </summary>
    private NodeList RootNodes;

    internal SummaryFieldMapDataBuffer()
    {
    }

    protected override void InitializeClone()
    {
        base.InitializeClone();
        // Deep-copies the tree, so that edits to the clone do not reach the nodes of the original.
        RootNodes = RootNodes.Clone();
    }

    internal SummaryFieldMap Owner => (SummaryFieldMap)base.Owner!;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TaskCollection Tasks => Owner.Parent.Tasks;

    /// <summary>
    /// Rebuilds the tree from flat records. Each record names a field, a value and, through
    /// ParentId, the record it sits under. Records without a parent form the roots. An empty source
    /// leaves the map cleared.
    /// </summary>
    internal void UpdateContent(SummaryFieldMapData source)
    {
        RootNodes.Head = null;
        if (source.Values.Count == 0)   // cleared
            return;

        // Fields by id, and the set of fields that serve as the base of some field. Records of
        // such base fields carry child records.
        var fields = IdProvider.CreateKeyedSetBuffer<EntityId, SummaryFieldDefinition>(Owner.Parent.SummaryFieldDefinitions.items);
        var baseFields = fields.Select(e => e.DataBuffer.BaseField).Where(e => e != null).ToSetBuffer();

        var drByParentId = source.Values.Items.ToLookup(e => e.ParentId);

        // Builds the node list for the children of parentId, recursing into each record's own
        // children.
        NodeList CreateNodes(EntityId? parentId)
        {
            var drs = drByParentId[parentId];
            if (!drs.Any())
                return NodeList.Empty;

            var instance = new NodeList();
            foreach (var drs2 in drs.GroupBy(e => e.FieldId))   // group by field id: selection for more than one field with the same id
            {
                var field = fields[drs2.Key];
                bool withDetails = baseFields.Contains(field);
                if (!withDetails && field.BaseFieldInternal == null)  // field is out of scope
                    continue;

                var node = new Node(field);
                foreach (var dr in drs2)
                {
                    // ValueId takes precedence over TitleId. A record with neither maps to the
                    // null key.
                    ISummaryFieldValue? value = dr.ValueId is EntityId valueId ? field.ValueList.Resolve(valueId) : (dr.TitleId is EntityId titleId) ? field.TitleTable.Elements.Resolve(titleId) : null;
                    if (!withDetails)
                        node.SelectedValues.Add(value, NodeList.Empty);
                    else
                    {
                        // A base field's value is kept only if at least one related node below it
                        // survives. For example, a value whose child records all name out-of-scope
                        // fields is dropped.
                        var nodes = CreateNodes(dr.Id);
                        if (nodes.Any())
                            node.SelectedValues.Add(value, nodes);
                    }
                }
                // A node with no values left is dropped. The flag is computed from the loaded
                // selection, because the records do not store it.
                if (node.SelectedValues.Count != 0)
                {
                    node.UpdateAllValuesSelected();
                    instance.Add(node);
                }
            }
            return instance;
        }
        RootNodes = CreateNodes(null);
    }
    /// <summary>
    /// Inverse of UpdateContent. Depth-first, each selected value becomes one record with a fresh
    /// id, and the related nodes under it are written as records whose ParentId is that id. Records
    /// are appended to target.Values, which is not cleared first.
    /// </summary>
    internal void PushContent(SummaryFieldMapData target)
    {
        void AddRecords(NodeList source, EntityId? parentId)
        {
            var node = source.Head;
            while (node is not null)
            {
                var nodes = node.SelectedValues;
                foreach (var entry in nodes)
                {
                    var dr = new SummaryFieldMapData.Content
                    {
                        ParentId = parentId,
                        Id = EntityId.NewId(),
                        FieldId = node.Field.Id,
                        ValueId = (entry.Key as SummaryFieldStandardValue)?.Id,
                        TitleId = (entry.Key as Title)?.Id
                    };
                    target.Values.Items.Add(dr);
                    AddRecords(entry.Value, dr.Id);
                }
                node = node.Next;
            }
        }
        AddRecords(RootNodes, null);
    }
    internal bool DataEquals(SummaryFieldMapDataBuffer other)
    {
        return RootNodes.DataEquals(other.RootNodes);
    }

    internal Helper CreateHelper(ValueProvider? values, bool validate = true) => new Helper(this, values, validate);

    /// <summary>
    /// Moves a field's selections after its base field changed from oldBaseField. Detach pulls the
    /// field's nodes out from under the old base. The new placement then depends on two things:
    /// whether the new base is correlated (itself related, or base of more than one field), and
    /// whether the field brings related content (its own related fields, or an old base).
    /// </summary>
    internal void ProcessBaseFieldChange(SummaryFieldDefinition field, SummaryFieldDefinition? oldBaseField)
    {
        var baseField = field.BaseFieldInternal;
        bool hasRelated = field.HasRelated();
        bool hasAny = hasRelated || baseField is not null;
        // Detached nodes are merged into one only when there is something to carry to the new
        // place.
        var root = Detach(field, oldBaseField, hasAny);
        if (baseField is null)
        {
            // With no new base the field becomes a root. A null result means Detach found no node
            // for it.
            if (root is not null)
                RootNodes.Add(root);
        }
        else
        {
            bool oneHasRelated = hasRelated || oldBaseField is not null;
            if (baseField.IsRelated() || baseField.RelatedFields.Count > 1)
                if (oneHasRelated)
                    AttachCorrelatedToCorrelated(field, root);
                else
                    AttachNonCorrelatedToCorrelated(field);
            else
                if (oneHasRelated)
                    AttachCorrelatedToNonCorrelated(field, root);
                else
                    AttachNonCorrelatedToNonCorrelated(field);
        }
    }

    /// <summary>
    /// Walks every branch along baseField's path and unlinks each node of field found at the end,
    /// pruning base values and base nodes that are left empty. With mergeNodes the unlinked copies
    /// are merged into one node, which is returned; otherwise the result is null.
    /// </summary>
    private Node? Detach(SummaryFieldDefinition field, SummaryFieldDefinition? baseField, bool mergeNodes)
    {
        if (!RootNodes.Any())
            return null;

        var path = BuildPath(baseField);
        // When a non-root base has no related fields, a base value whose list empties is kept, so
        // that value stays selected without sub-nodes.
        bool keepBaseEntry = path.Count >= 2 && baseField!.RelatedFields.Count == 0;


        Node? fieldNode = null;

        bool Process(ref NodeList baseNodes, int depth)
        {
            var node = baseNodes.Find(depth < path.Count ? path[depth] : field);    // find path node

            if (depth == path.Count) // field node
            {
                if (node is not null)
                {
                    baseNodes.Remove(node);
                    // Next is cleared so the detached node does not carry its former siblings
                    // along.
                    node.Next = null;
                    if (mergeNodes)
                        fieldNode = fieldNode is null ? node : Merge(fieldNode, node);
                }
                return true;
            }

            if (node is null)
                return false;

            // ascend
            bool validated = false;
            // Iterates backwards so that RemoveAt does not shift entries still to be visited.
            for (int i = node.SelectedValues.Count - 1; i >= 0; i--)
            {
                var nodes = node.SelectedValues.GetAt(i).Value;
                var head = nodes.Head;
                if (Process(ref nodes, depth + 1))
                {
                    validated = true;
                    // nodes is a copy. A changed head is stored back, or the value entry is
                    // removed once its list is empty.
                    if (nodes.Head != head)
                    {
                        if (nodes.Head is null && !(depth == path.Count - 1 && keepBaseEntry))
                            node.SelectedValues.RemoveAt(i);
                        else
                            node.SelectedValues.SetValueAt(i, nodes);
                    }
                }
            }
            if (!validated)
                return false;

            // A base node with no values left is removed from its list. Otherwise its flag is
            // recomputed, because its children changed.
            if (node.SelectedValues.Count == 0)
                baseNodes.Remove(node);
            else
                node.UpdateAllValuesSelected();
            return true;
        }
        Process(ref RootNodes, 0);
        return fieldNode;
    }
    /// <summary>
    /// Unites two selections of the same field into target. A fully selected side wins outright.
    /// Otherwise related nodes under shared values are merged recursively, and values found only in
    /// source are moved over with their lists.
    /// </summary>
    private static Node Merge(Node target, Node source)
    {
        if (target.AllValuesSelected)
            return target;

        if (source.AllValuesSelected)
        {
            target.AllValuesSelected = true;
            target.SelectedValues = source.SelectedValues;
            return target;
        }

        for (int i = 0; i < target.SelectedValues.Count; i++)
        {
            if (source.SelectedValues.TryGetValue(target.SelectedValues.GetAt(i).Key, out var nodes1))
            {
                var nodes2 = target.SelectedValues.GetAt(i).Value;
                for (var node1 = nodes1.Head; node1 != null; node1 = node1.Next)
                    Merge(nodes2.FindOrAdd(node1.Field), node1);
            }
        }
        foreach (var entry in source.SelectedValues)
        {
            if (!target.SelectedValues.ContainsKey(entry.Key))
                target.SelectedValues.Add(entry.Key, entry.Value);
        }
        target.UpdateAllValuesSelected();

        return target;
    }

    /// <summary>
    /// Places a field that brings no selections under a correlated base. For each task it follows
    /// the task's values down the base path; where every one is selected, it adds the task's value
    /// for field to the field node there. OnRelatedFieldAdded then gives every remaining path leaf
    /// without a field node a full sub-node.
    /// </summary>
    private void AttachNonCorrelatedToCorrelated(SummaryFieldDefinition field)
    {
        var path = BuildBasePath(field);

        bool Process(Task source, ref NodeList baseNodes, int depth)
        {
            if (depth == path.Count)  // count is base to field depth
            {
                var node = baseNodes.FindOrAdd(field);
                if (node.AllValuesSelected)
                    return false;
                var value = node.Field.GetListValue(source);
                if (node.SelectedValues.ContainsKey(value))
                    return false;
                node.SelectedValues.Add(value, NodeList.Empty);
                // The flag is set directly once the keys reach the maximum. Returning true for the
                // node's first key tells the caller the node may be new, so the list has to be
                // stored back.
                node.AllValuesSelected = node.SelectedValues.Count == node.MaxSelectedValueCount();
                return node.SelectedValues.Count == 1;
            }

            // A task whose values are not selected along the whole base path is skipped.
            var current = baseNodes.Find(path[depth]);
            if (current is null)
                return false;
            var value2 = current.Field.GetListValue(source);
            int index = current.SelectedValues.IndexOfKey(value2);
            if (index < 0)
                return false;
            var nodes = current.SelectedValues.GetAt(index).Value;
            if (Process(source, ref nodes, depth + 1 /* nested recursion over descending fields*/))
                current.SelectedValues.SetValueAt(index, nodes);
            return false;
        }
        foreach (var task in Tasks.items)
            Process(task, ref RootNodes, 0);  // depth 0 is base field (or root nodes)
        OnRelatedFieldAdded(path, field);
    }
    /// <summary>
    /// Builds a new root for the base field from the tasks: each base value used by a task gets a
    /// field node holding the field values used alongside it. Example: tasks (A,x), (A,y) and (B,x)
    /// give A =&gt; [field: x, y] and B =&gt; [field: x].
    /// </summary>
    private void AttachNonCorrelatedToNonCorrelated(SummaryFieldDefinition field)
    {
        var root = new Node(field.BaseFieldInternal!);
        foreach (var task in Tasks.items)
        {
            var value1 = root.Field.GetListValue(task);
            var value2 = field.GetListValue(task);

            if (!root.SelectedValues.TryGetValue(value1, out var existing))
            {
                existing = new NodeList
                {
                    Head = new(field)
                };
                root.SelectedValues.Add(value1, existing);
            }
            existing.Head!.SelectedValues[value2] = NodeList.Empty;
        }
        // With no tasks, the null key is selected under the null key, so the root still carries
        // the field.
        if (root.SelectedValues.Count == 0)
        {
            var fieldNode = new Node(field);
            fieldNode.SelectedValues.Add(null, NodeList.Empty);
            root.SelectedValues.Add(null, new NodeList
            {
                Head = fieldNode
            }); 
        }
        // Flags are recomputed on the field nodes first and then on the root that depends on them.
        foreach (var node in root.SelectedValues)
            node.Value.Head!.UpdateAllValuesSelected();
        root.UpdateAllValuesSelected();
        RootNodes.Add(root);
    }
    private void AttachCorrelatedToNonCorrelated(SummaryFieldDefinition field, Node? oldNode)
    {
        //  Old: [field] => values assigned related fields
        //  New: [field1 value => [field, values assigned related fields], field2 value => [field, values assigned related fields]]
        var tasks = Tasks.items;
        if (oldNode is null)
            return;

        //  Note: Related fields can be used in more than one place.
        var newNode = new Node(field.BaseFieldInternal!);
        // Each distinct base value used by a task gets the detached node. The first takes it as is
        // and later ones get clones, so no node is shared between two lists.
        foreach (var task in tasks)
        {
            var value = newNode.Field.GetListValue(task);
            if (!newNode.SelectedValues.ContainsKey(value))
            {
                var subNode = newNode.SelectedValues.Count == 0 ? oldNode : oldNode.Clone();
                newNode.SelectedValues.Add(value, new() { Head = subNode });
            }
        }
        if (newNode.SelectedValues.Count == 0)  // no tasks
        {
            // Without tasks, the null key and every base value are selected, each with its own
            // copy of the node.
            newNode.SelectedValues.Add(null, new() { Head = oldNode });

            var values = newNode.Field;
            foreach(var value in values.Values.ItemsCore())
                newNode.SelectedValues.Add(value, new() { Head = oldNode.Clone() });

          }
        newNode.UpdateAllValuesSelected();
        RootNodes.Add(newNode);
    }
    /// <summary>
    /// Prepends the detached node under every selected branch at the end of the new base path, then
    /// recomputes flags on the way back up. The first attach uses the node itself and later ones
    /// use clones. With nothing detached it falls back to OnRelatedFieldAdded.
    /// </summary>
    private void AttachCorrelatedToCorrelated(SummaryFieldDefinition field, Node? oldNode)
    {
        var path = BuildBasePath(field);
        if (oldNode is null)
        {
            OnRelatedFieldAdded(path, field);
            return;
        }
        int attachCount = 0;

        bool Process(ref NodeList baseNodes, int depth)
        {
            if (depth == path.Count)  // count is base to field depth
            {
                var node = attachCount == 0 ? oldNode : oldNode.Clone();
                baseNodes.Add(node);
                attachCount++;
                return true;
            }

            var baseNode = baseNodes.Find(path[depth]);
            if (baseNode is null)
                return false;

            bool attached = false;
            for (int i = baseNode.SelectedValues.Count - 1; i >= 0; i--)
            {
                var subNodes = baseNode.SelectedValues.GetAt(i).Value;
                var head = subNodes.Head;
                if (Process(ref subNodes, depth + 1 /* nested recursion over descending fields*/))
                {
                    attached = true;
                    if (subNodes.Head != head)
                        baseNode.SelectedValues.SetValueAt(i, subNodes);
                }
            }
            if (!attached)
                return false;
            // The caller continues upward only when this node's flag flipped.
            if (!baseNode.UpdateAllValuesSelected())
                return false;

            return true;
        }
        Process(ref RootNodes, 0);
    }
    private void OnRelatedFieldAdded(DequeBuffer<SummaryFieldDefinition> path, SummaryFieldDefinition field)
    {
        // update path nodes: 'AllValuesSelected' and add subordinate nodes

        bool Process(ref NodeList baseNodes, int depth)
        {
            if (depth == path.Count)  // path is base to field
            {
                var node = baseNodes.Find(field);
                if (node is null)
                    CreateSubNodes(ref baseNodes, field);   // path => field
                return true;
            }

            var baseNode = baseNodes.Find(path[depth]);
            if (baseNode is null)
                return false;

            // Each list is stored back after the recursion, because CreateSubNodes prepends and
            // changes the head.
            bool accumulateAll = false;
            for (int i = baseNode.SelectedValues.Count - 1; i >= 0; i--)
            {
                var nodes = baseNode.SelectedValues.GetAt(i).Value;
                if (Process(ref nodes, depth + 1 /* nested recursion over descending fields*/))
                {
                    baseNode.SelectedValues.SetValueAt(i, nodes);
                    accumulateAll = true;
                }
            }
            if (!accumulateAll)
                return false;
            if (!baseNode.UpdateAllValuesSelected())
                return false;

            return true;
        }
        Process(ref RootNodes, 0);
    }
    /// <summary>
    /// Adds a node for fieldSource with only the null key selected, holding the same kind of node
    /// for each related field, recursively. Example: a field with no values and no related fields
    /// has 1 of 1 keys and is flagged fully selected; a field with 2 values has 1 of 3 and is not.
    /// </summary>
    private static void CreateSubNodes(ref NodeList baseNodes, SummaryFieldDefinition fieldSource)
    {
        var node = new Node(fieldSource);
        var nodes = new NodeList();
        foreach (var subField in fieldSource.RelatedFields)
            CreateSubNodes(ref nodes, subField);

        node.SelectedValues.Add(null, nodes);
        node.UpdateAllValuesSelected();
        baseNodes.Add(node);
    }
    
    #region Processing related fields or respective values

    /// <summary>
    /// Moves a field's selected values onto the entries of its new title table. The first pass maps
    /// each non-null selected value to the title whose name matches value.Value, creating that
    /// title when the table lacks it. The second pass rebuilds the field nodes' maps with the
    /// mapped keys. The change is pushed as an undo command, followed by an update with the new
    /// content.
    /// </summary>
    internal void ProcessRelatedFieldTitleTableChange(SummaryFieldDefinition field, Transaction transaction)
    {
        if (!RootNodes.Any())
            return;

        var newValues = field.DataBuffer.TitleTable.Elements;
        // Maps each old value to its new title. The first pass fills it and the second reads it,
        // so the passes must run in this order.
        var valueMap = new MapBuffer<ISummaryFieldValue?, Title>(0);
        var path = BuildBasePath(field);

        void InspectForUnmatchedValues(NodeList list, int depth)
        {
            var node = list.Find(depth < path.Count ? path[depth] : field);    // find path node
            if (node is null)
                return;
            foreach (var entry in node.SelectedValues)
            {
                var value = entry.Key;
                if (depth < path.Count)    // descend
                    InspectForUnmatchedValues(entry.Value, depth + 1);
                else if (value is not null && !valueMap.ContainsKey(value))
                {
                    if (newValues.Find(value.Value) is not Title newValue)
                    {
                        newValue = newValues.AddNew();
                        // A new title is committed with EndEdit. If naming or committing throws,
                        // CancelEdit drops it and the exception continues.
                        try
                        {
                            newValue.Name = value.Value;
                            newValue.EndEdit();
                        }
                        catch
                        {
                            newValue.CancelEdit();
                            throw;
                        }
                    }
                    valueMap.Add(value, newValue);
                }
            }
        }
        var undoCommand = new UndoValueRelocationCommand(Owner);

        bool RelocateNonMatchedValues(NodeList list, int depth)
        {
            var node = list.Find(depth < path.Count ? path[depth] : field);    // find path node
            if (node is null)
                return false;
            bool isParent = false;
            if (depth == path.Count)   // found, relocate values
            {
                // A new map is built instead of replacing keys in place, so the old map can be
                // handed to the undo command.
                var newSelectedValues = new MapBuffer<ISummaryFieldValue?, NodeList>(node.SelectedValues.Count, node.SelectedValues.KeyComparer);
                using var existing = node.SelectedValues.GetEnumerator();
                while (existing.MoveNext())
                {
                    var current = existing.Current;
                    if (current.Key is null)  // cannot be replaced
                        newSelectedValues.Add(current);
                    else
                    {
                        newSelectedValues.Add(valueMap[current.Key], current.Value);
                        isParent = true;
                    }
                }
                if (isParent)
                {
                    undoCommand.RelocatedNodes.Add((node, node.SelectedValues));
                    node.SelectedValues = newSelectedValues;
                }
                // The full-selection count uses the new title table in place of
                // Field.ValuesInternal.
                if (!node.UpdateAllValuesSelected(newValues))  // new values are now accessible
                    return isParent;
            }
            else    // descend
            {
                bool isParentSub = false;
                using var existing = node.SelectedValues.GetEnumerator();
                while (existing.MoveNext())
                {
                    var current = existing.Current;
                    isParentSub |= RelocateNonMatchedValues(current.Value, depth + 1);
                }
                if (!isParentSub)
                    return false;
                if (!node.UpdateAllValuesSelected())
                    return false;
            }
            // Every node whose flag flipped is recorded so that undo can flip it back.
            undoCommand.UpdatedNodes.Add(node);
            return true;
        }

        InspectForUnmatchedValues(RootNodes, 0);
        try
        {
            RelocateNonMatchedValues(RootNodes, 0);
            // With no change, nothing is pushed and no update is sent.
            if(undoCommand.IsEmpty())
                return;

            transaction.Push(undoCommand, true);
        }
        catch
        {
            // If relocation or the push fails, the undo command reverts what was already changed
            // before the exception is rethrown.
            undoCommand.Execute();
            throw;
        }

        // The whole tree is serialized as detail data and sent as an update command in the same
        // transaction.
        var data = new SummaryFieldMapData
        {
            DataFlags = CoreDataFlags.Detail
        };
        PushContent(data);

        Owner.PushUpdateCommand(transaction, data);
    }
    /// <summary>
    /// Handles the deletion of field (value null) or of one of its values. It walks every branch of
    /// the base path, removes the value from each field node or removes the field node itself, and
    /// prunes entries and nodes left empty on the way up. Each change is recorded in an undo
    /// command pushed to the transaction.
    /// </summary>
    internal void ProcessRelatedFieldOrValueDelete(SummaryFieldDefinition field, Transaction transaction, ISummaryFieldValue? value = null)
    {
        if (!RootNodes.Any())
            return;

        var path = BuildBasePath(field); 
        // When a field is deleted and it was the only related field of a non-root base, the base
        // value entry is kept even though its list empties.
        bool keepBaseEntry = value is null && path.Count >= 2 && field.BaseFieldInternal!.RelatedFields.Count == 1;
        var undoCommand = new UndoFieldOrValueDeleteCommand(Owner);

        bool Process(Node baseNode, int baseSlot, int depth)
        {
            // Depth 0 works on RootNodes. Deeper levels read the list under baseSlot of the
            // parent, a copy that must be stored back after a head change.
            var nodes = depth == 0 ? RootNodes : baseNode.SelectedValues.GetAt(baseSlot).Value;
            var node = nodes.Find(depth < path.Count ? path[depth] : field);  // find path node
            if (node is null)
                return value is null && depth == path.Count;
            
            if (depth == path.Count)    // field node
            {
                if (value is not null && node.SelectedValues.Remove(value, out var held))
                    undoCommand.RemovedValues.Add((node, value, held));
            }
            else    // not field node
            {
                bool validated = false;
                for (int i = node.SelectedValues.Count - 1; i >= 0; i--)
                {
                    validated |= Process(node, i, depth + 1 /*descend recursively*/);
                }
                if (!validated)
                    return false;
            }
            // A node that keeps values has its flag recomputed, with the counts reduced by one for
            // the value or related field being deleted. If the flag did not flip, the walk upward
            // stops.
            if ((value is not null || depth < path.Count) && node.SelectedValues.Count > 0)  // not delete field call, not empty
            {
                if (!node.UpdateAllValuesSelected(values: null, valueDeleting: value is not null && depth == path.Count, relatedFieldDeleting: value is null && depth == path.Count - 1))
                    return false;

                undoCommand.UpdatedNodes.Add(node);
            }
            else if (depth == 0)
            {
                RootNodes.Remove(node);
                undoCommand.RemovedRootNodes.Add(node);
            }
            else if (node == nodes.Head && node.Next is null && !(depth == path.Count && keepBaseEntry))  // delete parent entry if only one related field (unless base field)
            {
                var kv = baseNode.SelectedValues.RemoveAt(baseSlot);
                undoCommand.RemovedValues.Add((baseNode, kv.Key, kv.Value));
            }
            else
            {
                if (nodes.Remove(node))    // 'head' changed
                    baseNode.SelectedValues.SetValueAt(baseSlot, nodes);
                undoCommand.RemovedSubNodes.Add((baseNode, baseNode.SelectedValues.GetAt(baseSlot).Key, node));
            }
            return true;
        }

        try
        {
            // null! and -1 are never read, because depth 0 takes RootNodes.
            Process(null!, -1, 0);
            if (undoCommand.IsEmpty())
                return;

            transaction.Push(undoCommand, true);
        }
        catch
        {
            undoCommand.Execute();
            throw;
        }
    }
    /// <summary>
    /// Adjusts field nodes after the field's value collection changed. An added value clears
    /// AllValuesSelected on fully selected nodes that lack it as a key, a removed value is dropped
    /// as a key, and any other reason drops keys that are no longer accessible. Empty nodes are
    /// pruned as in the delete path, but no undo is recorded.
    /// </summary>
    internal void ProcessRelatedFieldValuesChange(SummaryFieldDefinition field, CoreCollectionChangeReason reason, ISummaryFieldValue value)
    {
        if (!RootNodes.Any())
            return;

        var path = BuildBasePath(field);

        bool Process(Node baseNode, int baseSlot, int depth)
        {
            var nodes  = depth == 0 ? RootNodes : baseNode.SelectedValues.GetAt(baseSlot).Value;
            var node = nodes.Find(depth < path.Count ? path[depth] : field);  // find path node
            if (node is null)
                return false;

            if (depth == path.Count)    // field node
            {
                switch (reason)
                {
                    case CoreCollectionChangeReason.ItemAdded:
                        if (node.SelectedValues.ContainsKey(value))
                            return false;
                        if (!node.AllValuesSelected)
                            return false;
                        node.AllValuesSelected = false;
                        return true;
                    case CoreCollectionChangeReason.ItemRemoved:
                        node.SelectedValues.Remove(value);
                        break;
                    default:
                        // Iterates backwards so that RemoveAt does not skip entries.
                        for (int i = node.SelectedValues.Count - 1; i >= 0; i--)
                        {
                            if (node.SelectedValues.GetAt(i).Key is { } key && !key.IsAccessible())
                                node.SelectedValues.RemoveAt(i);
                        }
                        break;
                }
            }
            else    // not field node
            {
                bool validated = false;
                for (int i = node.SelectedValues.Count - 1; i >= 0; i--)
                {
                    validated |= Process(node, i, depth + 1 /*descend recursively*/);
                }
                if (!validated)
                    return false;
            }
            
            if (node.SelectedValues.Count > 0)
            {
                if (!node.UpdateAllValuesSelected(null))
                    return false;
            }
            else if (depth == 0)
                RootNodes.Remove(node);
            else if (node == nodes.Head && node.Next is null)
                baseNode.SelectedValues.RemoveAt(baseSlot);
            else if (nodes.Remove(node))    // 'head' changed
                baseNode.SelectedValues.SetValueAt(baseSlot, nodes);
            return true;
        }
        
        Process(null!, -1, 0);
    }

    #endregion

    /// <summary>
    /// True when some branch along the base path reaches a node of field, or stops at a fully
    /// selected base node, which covers field as well.
    /// </summary>
    internal bool HasSelectedValues(SummaryFieldDefinition field)
    {
        var path = BuildBasePath(field);

        bool Process(NodeList nodes, int depth)
        {
            var node = nodes.Find(depth < path.Count ? path[depth] : field);  // find path node
            if (node is null)
                return false;

            if (node.AllValuesSelected || node.Field == field)
                return true;
            foreach (var subNodes in node.SelectedValues.Values)
            {
                var subNodeSelected = Process(subNodes, depth + 1);
                if (subNodeSelected)
                    return true;
            }
            return false;
        }
        var isSelected = Process(RootNodes, 0);
        return isSelected;
    }

    private static DequeBuffer<SummaryFieldDefinition> BuildBasePath(SummaryFieldDefinition field)
    {
        return BuildPath(field.BaseFieldInternal);
    }
    /// <summary>
    /// Collects field and each of its bases by following BaseFieldInternal. Path walks index the
    /// list from depth 0 at the root nodes, so it runs from the outermost base down to field.
    /// BuildBasePath leaves field itself out.
    /// </summary>
    private static DequeBuffer<SummaryFieldDefinition> BuildPath(SummaryFieldDefinition? field)
    {
        // base of one or more related fields
        var isolatedPath = new DequeBuffer<SummaryFieldDefinition>(0);
        for (var f = field; f != null; f = f.BaseFieldInternal)
            isolatedPath.Push(f);
        return isolatedPath;
    }
    /// <summary>
    /// Visits every node of the tree and passes each Title key to the resolver.
    /// </summary>
    internal void ResolveReferences(ProposalLibraryReferenceResolver resolver)
    {
        void Process(NodeList nodes)
        {
            var node = nodes.Head;
            while (node is not null)
            {
                foreach (var fieldVales in node.SelectedValues)
                {
                    if (fieldVales.Key is Title title)
                        resolver.Resolve(title);
                    Process(fieldVales.Value);
                }
                node = node.Next;
            }
        }
        Process(RootNodes);
    }

    internal partial struct Helper
    {
        /// <summary>
        /// Reads and edits a single selection path: the value provider gives the current value of
        /// each field, and that value picks the branch at every base level.
        /// </summary>
        private SummaryFieldMapDataBuffer target;
        private ValueProvider? values;
        private bool validate;

        internal Helper(SummaryFieldMapDataBuffer target, ValueProvider? values, bool validate)
        {
            this.target = target;
            this.values = values;
            this.validate = validate;
        }

        private ref NodeList RootNodes => ref target.RootNodes;

        /// <summary>
        /// With no provider every field reads as the null key. With validate set, a non-null value
        /// must belong to the field's value collection or an exception is thrown.
        /// </summary>
        private ISummaryFieldValue? GetValue(SummaryFieldDefinition field)
        {
            if (values is null)
                return null;
            var value = values(field);
            if (validate && value is not null && value.ParentCollection != field.ValuesInternal)
                throw new InvalidOperationException("The passed values provider is invalid.");
            return value;
        }

        public bool IsValueValid(SummaryFieldDefinition field, bool checkRelated = false)
        {
            return IsValueValid(FindSelectedNode(field), checkRelated);
        }
        /// <summary>
        /// Valid means the node is fully selected, or the provider's value is one of its keys. With
        /// checkRelated, that value must also carry one node per related field, each valid in turn.
        /// </summary>
        private bool IsValueValid(Node? node, bool checkRelated)
        {
            if (node is null)
                return false;
            if (node.AllValuesSelected)
                return true;
            if (!node.SelectedValues.TryGetValue(GetValue(node.Field), out var nodes))
                return false;
            
            if (checkRelated)
            {
                if (nodes.Count() != node.MaxRelatedNodeCount())
                    return false;
                for (var node2 = nodes.Head; node2 != null; node2 = node2.Next)
                {
                    if (!IsValueValid(node2, checkRelated))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Three-state result. It is false when the field has no node on the current path or the
        /// current value is not selected. It is true when the node is fully selected, or when the
        /// value carries every related node fully selected. It is null for a partial selection, and
        /// always null when allValues is asked of a node that is not fully selected.
        /// </summary>
        public bool? IsSelected(SummaryFieldDefinition field, bool allValues)
        {
            var node = FindSelectedNode(field);
            if (node is null)
                return false;

            if (node.AllValuesSelected)
                return true;
            if (allValues)  // non selected nodes give partial value
                return null;
            if (!node.SelectedValues.TryGetValue(GetValue(field), out var nodes))
                return false;

            int nodeCount = 0;
            for (var node2 = nodes.Head; node2 != null; node2 = node2.Next)
            {
                if (!node2.AllValuesSelected)
                    return null;    // o.k. with nodes that have no relative fields
                nodeCount++;
            }
            return nodeCount == node.MaxRelatedNodeCount() ? true : null;
        }


        /// <summary>
        /// Creates the node path from the provider's base values, then selects either all values or
        /// only the current one, and recomputes flags upward while they keep flipping. Returns
        /// false when the selection was already complete.
        /// </summary>
        public bool Select(SummaryFieldDefinition field, bool allValues)
        {
            var nodePath = FindOrAddPath(field);

            if (allValues)
            {
                if (!nodePath.Node.SelectAllValues())
                    return false;   // already selected
                // SelectAllValues already set this node's flag, so recomputation starts at the
                // parent.
                nodePath = nodePath.Parent;
            }
            else
            {
                if (nodePath.AllValuesSelected)
                    return false;   // already selected
                nodePath.Node.SelectValue(GetValue(field));
            }

            while (nodePath is not null && nodePath.Node.UpdateAllValuesSelected())
                nodePath = nodePath.Parent;

            return true;
        }

        /// <summary>
        /// Deselects the current value or all values of field on the current path. Related values
        /// still used by tasks on that path are kept, and only unused ones are pruned. Returns
        /// false when nothing was selected or nothing could be pruned.
        /// </summary>
        public bool Deselect(SummaryFieldDefinition field, bool allValues)
        {
            var nodePath = FindPath(field);
            if (nodePath is null)
                return false;

            if (!allValues)
            {
                var value = GetValue(field);
                int index = nodePath.SelectedValues.IndexOfKey(value);
                if (index < 0)
                    return false;

                // Tasks that sit on this path and use the value being deselected.
                var matchedTasks = new DequeBuffer<Task>(0);
                foreach (var task in target.Tasks.items)
                {
                    if (nodePath.Match(task) && field.GetListValue(task) == value)
                        matchedTasks.Add(task);
                }

                // implicitly computed behavior - deselect related fields if any related values are unused
                if (matchedTasks.Count == 0)
                    nodePath.SelectedValues.RemoveAt(index);
                else if (!DeselectUnused(nodePath.SelectedValues.GetAt(index).Value, matchedTasks))
                    return false;
            }
            else
            {
                var subUsageInfo = GetUsageInfo(nodePath.Node, target.Tasks.items, nodePath.Match);
                if (subUsageInfo.Count != 0)
                {   // implicitly computed behavior - unused related fields are deselected
                    if (!DeselectUnused(nodePath.Node, subUsageInfo))   // recursive
                        return false;
                    // Tasks still use some values, so only unused ones were pruned, and the flag
                    // passed on reports a partial deselection.
                    allValues = false;
                }
            }
            OnValueDeselected(nodePath, allValues);
            return true;
        }
        /// <summary>
        /// For each related node, prunes values that none of the given tasks use and clears the
        /// node's flag when anything changed. Returns whether any node changed.
        /// </summary>
        private static bool DeselectUnused(NodeList nodes, DequeBuffer<Task> tasks)
        {
            bool isSelected = false;
            for (var node = nodes.Head; node != null; node = node.Next)
            {
                if (DeselectUnused(node, GetUsageInfo(node, tasks)))
                {
                    node.AllValuesSelected = false;
                    isSelected = true;
                }
            }
            return isSelected;
        }
        /// <summary>
        /// Removes keys that no task uses and recurses into the related lists of the used keys with
        /// just their tasks. Iterates backwards because of RemoveAt.
        /// </summary>
        private static bool DeselectUnused(Node node, MapBuffer<ISummaryFieldValue?, DequeBuffer<Task>> usageInfo)
        {
            bool isSelected = false;
            for (int i = node.SelectedValues.Count - 1; i >= 0; i--)
            {
                if (usageInfo.TryGetValue(node.SelectedValues.GetAt(i).Key, out var tasks1))
                {
                    isSelected |= DeselectUnused(node.SelectedValues.GetAt(i).Value, tasks1);
                }
                else
                {
                    node.SelectedValues.RemoveAt(i);
                    isSelected =  true;
                }
            }
            return isSelected;
        }
        /// <summary>
        /// Groups tasks by their value for the node's field; a filter returning false skips a task.
        /// Example: tasks t1, t2, t3 with values a, b, a give a =&gt; [t1, t3] and b =&gt; [t2].
        /// Each task list is stored back with SetValueAt after the add, the same copy-and-store
        /// pattern used for NodeList values.
        /// </summary>
        private static MapBuffer<ISummaryFieldValue?, DequeBuffer<Task>> GetUsageInfo(Node node, DequeBuffer<Task> tasks, Func<Task, bool>? filter = null)
        {
            var instance = new MapBuffer<ISummaryFieldValue?, DequeBuffer<Task>>(node.SelectedValues.Count);
            foreach (var task in tasks)
            {
                if (filter?.Invoke(task) == false)
                    continue;

                var value = node.Field.GetListValue(task);
                int index = instance.IndexOfKey(value);
                if (index < 0)
                    instance.Add(value, new() { task });
                else
                {
                    var set = instance.GetAt(index).Value;
                    set.Add(task);
                    instance.SetValueAt(index, set);
                }
            }
            return instance;
        }

        /// <summary>
        /// Resolves the base chain recursively from the roots, taking at each base the entry for
        /// the provider's value of that base. Returns null as soon as a level is missing.
        /// </summary>
        private NodePath? FindPath(SummaryFieldDefinition field)
        {
            if (field.BaseFieldInternal is null)  // no base field
                return RootNodes.FindPath(field);
            else
                return FindPath(field.BaseFieldInternal)?.Find(GetValue(field.BaseFieldInternal), field);
        }
        /// <summary>
        /// Same walk as FindPath, but creates missing nodes and value entries along the way, so it
        /// always returns a path.
        /// </summary>
        private NodePath FindOrAddPath(SummaryFieldDefinition field)
        {
            if (field.BaseFieldInternal is null)  // no base field
                return RootNodes.FindOrAddPath(field);
            else
                return FindOrAddPath(field.BaseFieldInternal).FindOrAdd(GetValue(field.BaseFieldInternal), field);
        }

        /// <summary>
        /// Unlike FindNode, it stops at a fully selected base node and returns that node, which
        /// already covers every related value below it.
        /// </summary>
        private Node? FindSelectedNode(SummaryFieldDefinition field)
        {
            if (field.BaseFieldInternal is null)  // no base field
                return RootNodes.Find(field);
            if (FindSelectedNode(field.BaseFieldInternal) is not Node baseNode)
                return null;
            // skip checking the related values when the base node is completely selected
            return baseNode.AllValuesSelected ? baseNode : baseNode.Find(GetValue(field.BaseFieldInternal), field);
        }
        private Node? FindNode(SummaryFieldDefinition field)
        {
            if (field.BaseFieldInternal is null)  // no base field
                return RootNodes.Find(field);
            else
                return FindNode(field.BaseFieldInternal)?.Find(GetValue(field.BaseFieldInternal), field);
        }
        /// <summary>
        /// Node-only variant of FindOrAddPath, creating any missing levels from the roots down.
        /// </summary>
        private Node FindOrAddNode(SummaryFieldDefinition field)
        {
            if (field.BaseFieldInternal is null)  // no base field
                return RootNodes.FindOrAdd(field);
            else
                return FindOrAddNode(field.BaseFieldInternal).FindOrAdd(GetValue(field.BaseFieldInternal), field);
        }
    }

}
