/*
 * Holds a resource info map's selections as a tree. RootNodes lists nodes for fields with no base
 * field, and each node maps every selected value of its field to a NodeList of nodes for the
 * related fields chosen under that value; leaf fields map to an empty list. UpdateContent and
 * PushContent convert between this tree and flat parent-linked records, while the Process* methods
 * keep it consistent when base fields, field values or the rate table change, recomputing each
 * node's AllValuesSelected flag bottom-up. NodeList is a struct holding only a head reference, so
 * a list read from a map is written back with SetValueAt whenever its head changes. Helper applies
 * selection and deselection from a per-field value provider, and ValueContainers supplies the
 * proposal's containers that decide which values are in use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
	public sealed partial class ResourceInfoMapDataBuffer : BODataBuffer
	{
		/// <summary>
		/// Head of the nodes for root-level fields; an empty list means nothing is selected.
		/// </summary>
		private NodeList RootNodes;

		/// <summary>
		/// One field's selection at one place in the tree; Next links it to sibling nodes for other
		/// fields under the same parent value.
		/// </summary>
		[DebuggerDisplay("{ToString(),nq}")]
		private class Node
		{
			public readonly ResourceInfoMapField Field;
			/// <summary>
			/// Keys are selected values, with null standing for the empty choice of a non-required
			/// field; each maps to the related-field nodes chosen under that value, or to an empty
			/// list for a leaf field.
			/// </summary>
			public MapBuffer<IResourceInfoValue , NodeList> SelectedValues;
			public Node Next;
			/// <summary>
			/// Cached result of AllValuesSelectedCore, kept current through
			/// UpdateAllValuesSelected; several walks stop descending once they meet a node with
			/// this set.
			/// </summary>
			public bool AllValuesSelected;

			public Node(ResourceInfoMapField field)
			{
				Field = field;
				SelectedValues = new MapBuffer<IResourceInfoValue , NodeList>(0);
			}

			/// <summary>
			/// Sub-lists are cloned per value only when the field has related fields, since a leaf
			/// field's entries hold empty lists that can be shared; each cloned list clones its
			/// nodes in turn.
			/// </summary>
			private Node(Node source)
			{
				Field = source.Field;
				SelectedValues = source.SelectedValues.Clone();
				AllValuesSelected = source.AllValuesSelected;
				if(!Field.HasRelated()) return;
				for(int i = 0; i < SelectedValues.Count; ++i) 
					SelectedValues.SetValueAt(i , SelectedValues.GetAt(i).Value.Clone());
			}

			public Node Clone()
			{
				return new Node(this);
			}

			/// <summary>
			/// Returns null when value isn't selected or no node for field sits under it.
			/// </summary>
			public Node Find(IResourceInfoValue value , ResourceInfoMapField field)
			{
				NodeList sub;
				return !SelectedValues.TryGetValue(value , out sub) ? null : sub.Find(field);
			}

			/// <summary>
			/// The sub-list is a struct copy, so it is written back only when FindOrAdd replaced
			/// its head, which happens when it was empty; appending after an existing head changes
			/// shared nodes and needs no write-back.
			/// </summary>
			public Node FindOrAdd(IResourceInfoValue value , ResourceInfoMapField field)
			{
				Node node;
				int index = SelectedValues.IndexOfKey(value);
				if(index < 0)
					SelectedValues.Add(value , new NodeList { Head = node = new Node(field) });
				else
				{
					NodeList subNodes = SelectedValues.GetAt(index).Value;
					Node head = subNodes.Head;
					node = subNodes.FindOrAdd(field);
					if(subNodes.Head != head) SelectedValues.SetValueAt(index , subNodes);
				}
				return node;
			}

			/// <summary>
			/// Returns false at once when the flag is already set. Otherwise selects null first for
			/// a non-required field, then every value, and reports whether the flag flipped; e.g. a
			/// non-required field with two values ends with three keys, matching
			/// MaxSelectedValueCount.
			/// </summary>
			public bool SelectAllValues()
			{
				if(AllValuesSelected)
					return false;
				if(!Field.ValueRequired)
					SelectValue(null);
				foreach(var value in Field.Values)
					SelectValue(value);
				return UpdateAllValuesSelected();
			}

			/// <summary>
			/// A leaf field just records value with an empty list, overwriting any existing entry.
			/// A field with related fields instead finds or creates a node under value for each
			/// related field passing IsSelectableCore and selects all of its values, filling the
			/// subtree recursively.
			/// </summary>
			public void SelectValue(IResourceInfoValue value)
			{
				if(!Field.HasRelated())
				{
					SelectedValues[value] = NodeList.Empty;
					return;
				}
				foreach(var field in Field.RelatedFields)
				{
					if(field.IsSelectableCore(false , true))
						FindOrAdd(value , field).SelectAllValues();
				}
			}

			/// <summary>
			/// Number of keys a fully selected node holds: one per field value, plus one for null
			/// when the field isn't required, minus one while a value is being deleted; e.g. three
			/// values, not required, deleting: 1 + 3 - 1 = 3.
			/// </summary>
			public int MaxSelectedValueCount(bool valueDeleting = false)
			{
				return (Field.ValueRequired ? 0 : 1) + Field.Values.Count - (valueDeleting ? 1 : 0);
			}

			public int MaxRelatedNodeCount()
			{
				return Field.RelatedFields.Count;
			}

			/// <summary>
			/// Flips the flag only when it differs from the recomputed value and returns true just
			/// then; callers use that result to decide whether parent nodes must be recomputed too.
			/// </summary>
			public bool UpdateAllValuesSelected(bool valueDeleting = false)
			{
				if(AllValuesSelected == AllValuesSelectedCore(valueDeleting))
					return false;
				AllValuesSelected = !AllValuesSelected;
				return true;
			}

			/// <summary>
			/// True only when every possible value is selected and, for fields with related fields,
			/// each value's sub-list holds exactly one node per related field, all fully selected.
			/// E.g. with two related fields, a sub-list holding one fully selected node still gives
			/// false, since its count is 1, not 2.
			/// </summary>
			public bool AllValuesSelectedCore(bool valueDeleting = false)
			{
				if(SelectedValues.Count != MaxSelectedValueCount(valueDeleting))
					return false;
				int relatedNodeCount = MaxRelatedNodeCount();
				if(relatedNodeCount == 0)
					return true;
				foreach(var sub in SelectedValues.Values)
				{
					int count = 0;
					for(var node = sub.Head; node != null; node = node.Next)
					{
						if(!node.AllValuesSelected)
							return false;
						++count;
					}
					if(count != relatedNodeCount)
						return false;
				}
				return true;
			}

			/// <summary>
			/// Compares field identity, flag and selected keys, recursing into each value's
			/// sub-list; key order doesn't matter because the other map is looked up by key.
			/// </summary>
			public bool DataEquals(Node other)
			{
				if(other == null || Field != other.Field)
					return false;
				if(AllValuesSelected != other.AllValuesSelected)
					return false;
				if(SelectedValues.Count != other.SelectedValues.Count)
					return false;
				foreach(var selected in SelectedValues)
				{
					NodeList otherSelected;
					if(!other.SelectedValues.TryGetValue(selected.Key , out otherSelected) ||
						!selected.Value.DataEquals(otherSelected))
						return false;
				}
				return true;
			}

			public override string ToString()
			{
				return String.Format("{0} Selected: {1} All:{2}" , Field.Name , SelectedValues.Count , AllValuesSelected);
			}
		}

		/// <summary>
		/// A node plus the chain of parents leading to it. Slot is the index, in the parent's
		/// SelectedValues, of the value under which Node sits, captured when the path is built, so
		/// it identifies that value only while the parent's map isn't reordered.
		/// </summary>
		private class NodePath
		{
			public readonly NodePath Parent;
			public readonly int Slot;
			public readonly Node Node;

			public ResourceInfoMapField Field
			{
				get { return Node.Field; }
			}

			/// <summary>
			/// Returned by reference so calls made through the path act on the node's own field.
			/// </summary>
			public ref MapBuffer<IResourceInfoValue , NodeList> SelectedValues
			{
				get { return ref Node.SelectedValues; }
			}

			public ref bool AllValuesSelected
			{
				get { return ref Node.AllValuesSelected; }
			}

			public NodePath(Node node)
			{
				Node = node;
			}

			private NodePath(NodePath parent , int slot , Node node)
			{
				Parent = parent;
				Slot = slot;
				Node = node;
			}

			/// <summary>
			/// Unlike Node.Find, this returns a path extending this one and keeps the value's slot
			/// so Match can compare against it later.
			/// </summary>
			public NodePath Find(IResourceInfoValue value , ResourceInfoMapField field)
			{
				int slot = SelectedValues.IndexOfKey(value);
				if(slot < 0)
					return null;
				Node node = SelectedValues.GetAt(slot).Value.Find(field);
				if(node == null)
					return null;
				return new NodePath(this , slot , node);
			}

			/// <summary>
			/// Adds value with a new one-node list when missing, keeping the slot Add returns;
			/// otherwise reuses the list and writes it back only if its head changed.
			/// </summary>
			public NodePath FindOrAdd(IResourceInfoValue value , ResourceInfoMapField field)
			{
				int slot = SelectedValues.IndexOfKey(value);
				Node node;
				if(slot < 0)
					slot = SelectedValues.Add(value , new NodeList { Head = node = new Node(field) });
				else
				{
					NodeList subNodes = SelectedValues.GetAt(slot).Value;
					Node head = subNodes.Head;
					node = subNodes.FindOrAdd(field);
					if(subNodes.Head != head) SelectedValues.SetValueAt(slot , subNodes);
				}
				return new NodePath(this , slot , node);
			}

			/// <summary>
			/// Checks that target carries, for every ancestor field on the path, the very value
			/// object under which the path descends; the root step has no parent and imposes no
			/// condition, and a missing value fails the match.
			/// </summary>
			public bool Match(ICoreResourceInfoValueContainer target)
			{
				for(var p = this; p.Parent != null; p = p.Parent)
				{
					IResourceInfoValue value;
					if(!p.Parent.Field.GetValue(target , out value) ||
						!ReferenceEquals(value , p.Parent.SelectedValues.GetAt(p.Slot).Key))
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Key used for the empty choice of a non-required field.
		/// </summary>
		private const IResourceInfoValue EmptyValue = null;

		[DebuggerDisplay("{ToString(),nq}")]
		private struct NodeList
		{
			public Node Head;

			/// <summary>
			/// Deep copy: clones each node in order and relinks the clones, returning an empty list
			/// unchanged.
			/// </summary>
			public NodeList Clone()
			{
				Node source = Head;
				if(source == null)
					return this;
				Node target = source.Clone();
				var newList = new NodeList { Head = target };
				while(source.Next != null)
				{
					target.Next = source.Next.Clone();
					source = source.Next;
					target = target.Next;
				}
				return newList;
			}

			public bool Any()
			{
				return Head != null;
			}

			public int Count()
			{
				int count = 0;
				for(var node = Head; node != null; node = node.Next)
					++count;
				return count;
			}

			public IEnumerable<Node> Items()
			{
				for(var node = Head; node != null; node = node.Next)
					yield return node;
			}

			public Node Find(ResourceInfoMapField field)
			{
				for(var node = Head; node != null; node = node.Next)
				{
					if(ReferenceEquals(node.Field , field))
						return node;
				}
				return null;
			}

			public NodePath FindPath(ResourceInfoMapField field)
			{
				Node node = Find(field);
				return node == null ? null : new NodePath(node);
			}

			/// <summary>
			/// Returns the node for field, matched by reference, or appends a new one at the tail;
			/// Head changes only when the list was empty.
			/// </summary>
			public Node FindOrAdd(ResourceInfoMapField field)
			{
				var node = Head;
				if(node == null)
					return Head = new Node(field);
				if(ReferenceEquals(node.Field , field))
					return node;
				var prev = node;
				while((node = node.Next) != null)
				{
					if(ReferenceEquals(node.Field , field))
						return node;
					prev = node;
				}
				return prev.Next = new Node(field);
			}

			public NodePath FindOrAddPath(ResourceInfoMapField field)
			{
				return new NodePath(FindOrAdd(field));
			}

			/// <summary>
			/// Prepends, so node becomes Head and any stored copy of this list must be updated.
			/// </summary>
			public void Add(Node node)
			{
				node.Next = Head;
				Head = node;
			}

			/// <summary>
			/// Unlinks node, which must be in the list, and returns true only when it was the head,
			/// i.e. when callers must write the list back. The removed node keeps its Next.
			/// </summary>
			public bool Remove(Node node)
			{
				if(ReferenceEquals(node , Head))
				{
					Head = node.Next;
					return true;
				}
				var prev = Head;
				while(!ReferenceEquals(prev.Next , node))
					prev = prev.Next;
				prev.Next = node.Next;
				return false;
			}

			/// <summary>
			/// Equal when both lists have the same number of nodes and each node here has a
			/// data-equal node for the same field in other, in any order.
			/// </summary>
			public bool DataEquals(NodeList other)
			{
				if(Count() != other.Count())
					return false;
				for(var node = Head; node != null; node = node.Next)
					if(!node.DataEquals(other.Find(node.Field)))
						return false;
				return true;
			}

			public static readonly NodeList Empty = default(NodeList);

			public override string ToString()
			{
				return "[" + String.Join(", " , Items().Select(node => node.Field.Name)) + "]";
			}
		}

		/// <summary>
		/// Records what ProcessRelatedFieldValueDelete changed so Execute can undo it: removed
		/// value entries with their lists, removed root nodes, nodes unlinked from a sub-list, and
		/// nodes whose flag flipped.
		/// </summary>
		private sealed class UndoFieldValueDeleteCommand : UndoCommand<ResourceInfoMap>
		{
			public DequeBuffer<Node> RemovedRootNodes;
			public DequeBuffer<(Node BaseNode , IResourceInfoValue Value , Node Node)> RemovedSubNodes;
			public DequeBuffer<(Node BaseNode , IResourceInfoValue Value , NodeList Nodes)> RemovedValues;
			public DequeBuffer<Node> UpdatedNodes;

			public UndoFieldValueDeleteCommand(ResourceInfoMap target) : base(target)
			{
			}

			public bool IsEmpty()
			{
				return RemovedRootNodes.Count == 0 && RemovedSubNodes.Count == 0 && RemovedValues.Count == 0 && UpdatedNodes.Count == 0;
			}

			/// <summary>
			/// Removed value entries are restored first so sub-node restorations can find their
			/// value's slot; root nodes and sub-nodes are then prepended, and each recorded flag is
			/// flipped back, since a node is recorded only after its flag flipped. Nothing happens
			/// once the target is disposed.
			/// </summary>
			public override void Execute()
			{
				if(target.IsDisposed())
					return;
				foreach(var removal in RemovedValues)
					removal.BaseNode.SelectedValues.Add(removal.Value , removal.Nodes);
				foreach(var node in RemovedRootNodes)
					target.DataBuffer.RootNodes.Add(node);
				foreach(var removal in RemovedSubNodes)
				{
					int slot = removal.BaseNode.SelectedValues.IndexOfKey(removal.Value);
					var nodes = removal.BaseNode.SelectedValues.GetAt(slot).Value;
					nodes.Add(removal.Node);
					removal.BaseNode.SelectedValues.SetValueAt(slot , nodes);
				}
				foreach(var node in UpdatedNodes)
					node.AllValuesSelected = !node.AllValuesSelected;
			}
		}

		internal ResourceInfoMapDataBuffer()
		{
		}

		/// <summary>
		/// Gives the clone its own copy of the tree so edits on one buffer don't reach the other.
		/// </summary>
		protected override void InitializeClone()
		{
			base.InitializeClone();
			RootNodes = RootNodes.Clone();
		}

		internal new ResourceInfoMap Owner
		{
			get { return (ResourceInfoMap)base.Owner; }
		}

		/// <summary>
		/// Rebuilds the tree from flat records linked by ParentId: records with no parent form the
		/// root level, and a record's children become the nodes under its value. Root fields
		/// without related fields are skipped, values of correlated fields whose subtree is empty
		/// are dropped, and nodes left with no values aren't kept. Flags are computed after
		/// children are built, so they come out bottom-up.
		/// </summary>
		internal void UpdateContent(ResourceInfoMapData source)
		{
			RootNodes.Head = null;
			if(source.Values.Count == 0)
				return;
			var fields = Owner.fields;
			var drByParentId = source.Values.Items.ToLookup(e => e.ParentId);
			NodeList CreateNodes(EntityId? parentId)
			{
				var sourceValues = drByParentId[parentId];
				if(!sourceValues.Any()) return NodeList.Empty;
				var nodes = new NodeList();
				foreach(var group in sourceValues.GroupBy(e => e.FieldId))
				{
					var field = fields.Resolve(group.Key);
					var hasRelated = field.HasRelated();
					if(!hasRelated && field.BaseField == null) continue;
					var node = new Node(field);
					foreach(var sourceValue in group)
					{
						var value = field.Values.Resolve(sourceValue);
						if(!hasRelated)
							node.SelectedValues.Add(value , NodeList.Empty);
						else
						{
							var relatedNodes = CreateNodes(sourceValue.Id);
							if(relatedNodes.Any())
								node.SelectedValues.Add(value , relatedNodes);
						}
					}
					if(node.SelectedValues.Count == 0) continue;
					node.UpdateAllValuesSelected();
					nodes.Add(node);
				}
				return nodes;
			}
			RootNodes = CreateNodes(null);
		}

		/// <summary>
		/// Flattens the tree into one record per selected value, each with a fresh Id and the Id of
		/// its parent value's record; the key's type decides which id column is set, so a null key
		/// yields a record with none of them.
		/// </summary>
		internal void PushContent(ResourceInfoMapData target)
		{
			void AddRecords(NodeList source , EntityId? parentId)
			{
				for(var node = source.Head; node != null; node = node.Next)
					foreach(var pair in node.SelectedValues)
					{
						var value = new ResourceInfoMapData.Value
						{
							ParentId = parentId,
							Id = EntityId.NewId(),
							FieldId = node.Field.Id,
						};
						switch(pair.Key)
						{
						case ResourceFieldStandardValue standard:
							value.ResFieldValueId = standard.Id;
							break;
						case PrpResourceFieldStandardValue prpStandard:
							value.PrpResFieldValueId = prpStandard.Id;
							break;
						case IResourceRateTableElement rate:
							value.DirRateId = rate.Id;
							break;
						case LaborCategory rateCard:
							value.LaborCategoryId = rateCard.Id;
							break;
						}
						target.Values.Items.Add(value);
						AddRecords(pair.Value , value.Id);
					}
			}
			AddRecords(RootNodes , null);
		}

		internal bool DataEquals(ResourceInfoMapDataBuffer other)
		{
			return RootNodes.DataEquals(other.RootNodes);
		}

		/// <summary>
		/// Lazily yields every resource info container of the parent proposal: allocations,
		/// autogroup derivatives, resources of tasks, activities, travels and their expenses,
		/// formulas, resource sets and resource groups, then materials and their associated costs.
		/// </summary>
		internal IEnumerable<ICoreResourceInfoValueContainer> ValueContainers
		{
			get
			{
				var owner = Owner.ParentProposal;
				foreach(var item in owner.ResourceAllocations.items)
					foreach(var allocation in item.Items.items)
						yield return allocation.ResourceAssignmentInfo;
				foreach(var allocation in owner.Autogroups.items)
					foreach(var derivative in allocation.DerivativeResources.items)
						yield return derivative;
				foreach(var task in owner.Tasks.items)
				{
					foreach(var resource in task.Resources.items)
						yield return resource.Info;
					foreach(var activity in task.Activities.items)
						foreach(var resource in activity.Resources.items)
							yield return resource.Info;
					foreach(var travel in task.Travels.items)
					{
						yield return travel.ResourceAssignmentInfo;
						foreach(var expense in travel.Expenses.items)
							yield return expense.ResourceAssignmentInfo;
					}
					foreach(var formula in task.Formulas.items)
						foreach(var resource in formula.Resources.items)
							yield return resource.ResourceAssignmentInfo;
					foreach(var resourceSet in task.ResourceSets.items.GetAll())
					{
						foreach(var resource in resourceSet.Resources.items)
							yield return resource.ResourceAssignmentInfo;
					}
					foreach(var resourceGroup in task.ResourceGroups.items)
						foreach(var derivative in resourceGroup.DerivativeResources.items)
							yield return derivative;
				}
				foreach(var material in owner.Materials.items.GetAll())
				{
					yield return material.ResourceAssignmentInfo;
					foreach(var cost in material.AssociatedCosts.items)
						yield return cost.ResourceAssignmentInfo;
				}
			}
		}

		internal Helper CreateHelper(Func<ResourceInfoMapField , IResourceInfoValue> values)
		{
			return new Helper(this , values);
		}

		/// <summary>
		/// Moves field's selections after its base changed from oldBaseField. The node is taken out
		/// of its old position, merged into one when the field is related; with no new base it
		/// becomes a root node. Otherwise one of four attach routines runs, chosen by whether the
		/// new base is correlated (related itself or with more than one related field) and whether
		/// the field was related before.
		/// </summary>
		internal void ProcessBaseFieldChange(ResourceInfoMapField field , ResourceInfoMapField oldBaseField)
		{
			var newBaseField = field.BaseField;
			var hasRelated = field.HasRelated();
			bool isRelated = hasRelated || newBaseField != null;
			var node = Detach(field , oldBaseField , isRelated);
			if(newBaseField == null)
			{
				if(node != null)
					RootNodes.Add(node);
				return;
			}
			bool wasRelated = hasRelated || oldBaseField != null;
			if(newBaseField.IsRelated() || newBaseField.RelatedFields.Count > 1)
			{
				if(wasRelated)
					AttachCorrelatedToCorrelated(field , node);
				else AttachNonCorrelatedToCorrelated(field);
			}
			else if(wasRelated)
				AttachCorrelatedToNonCorrelated(field , node);
			else AttachNonCorrelatedToNonCorrelated(field);
		}

		/// <summary>
		/// Removes every node for field found under any value along baseField's path, pruning
		/// entries and base nodes left empty and refreshing flags on the way up. With mergeNodes
		/// the removed copies are combined into the node returned; otherwise null is returned.
		/// </summary>
		private Node Detach(ResourceInfoMapField field , ResourceInfoMapField baseField , bool mergeNodes)
		{
			if(!RootNodes.Any())
				return null;
			var path = BuildPath(baseField);
			// When the path has at least two levels and baseField now has no related fields, its
			// values become leaf entries, so at the last level they're kept with an empty list
			// instead of removed.
			bool keepBaseEntry = path.Count >= 2 && baseField.RelatedFields.Count == 0;
			Node fieldNode = null;
			DetachCore(ref RootNodes , 0);
			return fieldNode;

			// Returns true when this level was reached and may have changed, so the caller
			// refreshes its node; values are walked from the end so RemoveAt doesn't shift entries
			// still to visit.
			bool DetachCore(ref NodeList baseNodes , int depth)
			{
				if(depth == path.Count)
				{
					var node = baseNodes.Find(field);
					if(node != null)
					{
						baseNodes.Remove(node);
						// Cleared so the detached node doesn't carry its former siblings into
						// Merge or a later attach.
						node.Next = null;
						if(mergeNodes)
							fieldNode = fieldNode == null ? node : Merge(fieldNode , node);
					}
					return true;
				}
				var baseNode = baseNodes.Find(path[depth]);
				if(baseNode == null) return false;
				bool changed = false;
				for(int i = baseNode.SelectedValues.Count - 1; i >= 0; --i)
				{
					var nodes = baseNode.SelectedValues.GetAt(i).Value;
					Node prevHead = nodes.Head;
					if(DetachCore(ref nodes , depth + 1))
					{
						changed = true;
						if(!ReferenceEquals(prevHead , nodes.Head))
						{
							if(nodes.Head == null && !(depth == path.Count - 1 && keepBaseEntry))
								baseNode.SelectedValues.RemoveAt(i);
							else baseNode.SelectedValues.SetValueAt(i , nodes);
						}
					}
				}
				if(!changed)
					return false;
				if(baseNode.SelectedValues.Count == 0)
					baseNodes.Remove(baseNode);
				else baseNode.UpdateAllValuesSelected();
				return true;
			}
		}

		/// <summary>
		/// Combines two nodes for the same field into target. If either is fully selected the
		/// result is too, taking source's map in that case; otherwise shared values merge their
		/// sub-nodes field by field, values only in source are copied over, and the flag is
		/// recomputed.
		/// </summary>
		private static Node Merge(Node target , Node source)
		{
			if(target.AllValuesSelected)
				return target;
			if(source.AllValuesSelected)
			{
				target.AllValuesSelected = true;
				target.SelectedValues = source.SelectedValues;
				return target;
			}
			for(int ii = 0; ii < target.SelectedValues.Count; ++ii)
			{
				NodeList sourceSubNodes;
				if(!source.SelectedValues.TryGetValue(target.SelectedValues.GetAt(ii).Key , out sourceSubNodes))
					continue;
				var targetSubNodes = target.SelectedValues.GetAt(ii).Value;
				for(var sourceNode = sourceSubNodes.Head; sourceNode != null; sourceNode = sourceNode.Next)
					Merge(targetSubNodes.FindOrAdd(sourceNode.Field) , sourceNode);
			}
			foreach(var pair in source.SelectedValues)
				if(!target.SelectedValues.ContainsKey(pair.Key))
					target.SelectedValues.Add(pair);
			target.UpdateAllValuesSelected();
			return target;
		}

		/// <summary>
		/// For a field that had no base before: from every container with a value for each
		/// base-path field and for field itself, creates the chain of nodes and values for that
		/// combination and selects field's value at its end. OnRelatedFieldAdded then gives entries
		/// still lacking a node for field an empty-value node where allowed.
		/// </summary>
		private void AttachNonCorrelatedToCorrelated(ResourceInfoMapField field)
		{
			var path = BuildBasePath(field);
			var values = new IResourceInfoValue[path.Count + 1];
			foreach(var input in ValueContainers)
			{
				int index = 0;
				// index advances while each field, base path first and field last, yields a value
				// for input; e.g. two base fields need three successful reads before the
				// combination is attached.
				while(index < values.Length && (index < path.Count ? path[index] : field)
					.GetValue(input , out values[index]))
					++index;
				if(index >= values.Length)
					AttachCore(ref RootNodes , 0);
			}
			OnRelatedFieldAdded(path , field);

			// Walks or creates one node per level following values, writing each sub-list back to
			// its slot or adding it as a new entry, since it was changed as a copy.
			bool AttachCore(ref NodeList baseNodes , int depth)
			{
				var value = values[depth];
				var node = baseNodes.FindOrAdd(depth < path.Count ? path[depth] : field);
				if(depth == path.Count)
				{
					if(!node.SelectedValues.ContainsKey(value))
					{
						node.SelectedValues.Add(value , NodeList.Empty);
						node.AllValuesSelected = node.SelectedValues.Count == node.MaxSelectedValueCount();
					}
					return true;
				}
				int slot = node.SelectedValues.IndexOfKey(value);
				var nodes = slot < 0 ? default(NodeList) : node.SelectedValues.GetAt(slot).Value;
				AttachCore(ref nodes , depth + 1);
				if(slot >= 0)
					node.SelectedValues.SetValueAt(slot , nodes);
				else
					node.SelectedValues.Add(value , nodes);
				return true;
			}
		}

		/// <summary>
		/// Builds a new root node for the base field keyed by base values found in containers, each
		/// holding one node for field with the values seen alongside it. If no container supplies
		/// both and neither field is required, a single entry mapping null to a null-selecting
		/// field node is used; with a required field nothing is attached.
		/// </summary>
		private void AttachNonCorrelatedToNonCorrelated(ResourceInfoMapField field)
		{
			var baseNode = new Node(field.BaseField);
			foreach(var input in ValueContainers)
			{
				IResourceInfoValue baseValue , value;
				if(!baseNode.Field.GetValue(input , out baseValue) ||
					!field.GetValue(input , out value))
					continue;
				NodeList subNodes;
				if(!baseNode.SelectedValues.TryGetValue(baseValue , out subNodes))
					baseNode.SelectedValues.Add(baseValue , subNodes = new NodeList { Head = new Node(field) });
				subNodes.Head.SelectedValues[value] = NodeList.Empty;
			}
			if(baseNode.SelectedValues.Count == 0)
			{
				if(field.ValueRequired || baseNode.Field.ValueRequired)
					return;
				NodeList emptySub;
				var emptyNode = new Node(field);
				emptyNode.SelectedValues.Add(EmptyValue , NodeList.Empty);
				ref var baseValues = ref baseNode.SelectedValues;
				baseValues.Add(null , emptySub = new NodeList { Head = emptyNode });
			}
			foreach(var pair in baseNode.SelectedValues)
				pair.Value.Head.UpdateAllValuesSelected();
			baseNode.UpdateAllValuesSelected();
			RootNodes.Add(baseNode);
		}

		/// <summary>
		/// Wraps the detached node under each base value used by the containers, the first value
		/// getting the node itself and later ones clones. With no usage, every base value is used
		/// instead, null first when the base isn't required.
		/// </summary>
		private void AttachCorrelatedToNonCorrelated(ResourceInfoMapField field , Node oldNode)
		{
			if(oldNode == null) return;
			var baseNode = new Node(field.BaseField);
			foreach(var input in ValueContainers)
			{
				IResourceInfoValue value;
				if(!baseNode.Field.GetValue(input , out value) ||
					baseNode.SelectedValues.ContainsKey(value))
					continue;
				var subNode = baseNode.SelectedValues.Count == 0
					? oldNode
					: oldNode.Clone();
				baseNode.SelectedValues.Add(value , new NodeList { Head = subNode });
			}
			if(baseNode.SelectedValues.Count == 0)
			{
				if(!baseNode.Field.ValueRequired)
					baseNode.SelectedValues.Add(EmptyValue , new NodeList { Head = oldNode });
				foreach(var value in baseNode.Field.Values)
					baseNode.SelectedValues.Add(value , new NodeList { Head = oldNode.Clone() });
			}
			if(baseNode.SelectedValues.Count == 0) return;
			baseNode.UpdateAllValuesSelected();
			RootNodes.Add(baseNode);
		}
		
		/// <summary>
		/// Puts the detached node, or clones after the first, under every value entry reached along
		/// the base path; with no detached node, OnRelatedFieldAdded supplies defaults. Parents are
		/// refreshed only while their flags keep changing.
		/// </summary>
		private void AttachCorrelatedToCorrelated(ResourceInfoMapField field , Node oldNode)
		{
			var path = BuildBasePath(field);
			if(oldNode == null)
			{
				OnRelatedFieldAdded(path , field);
				return;
			}
			int attachCount = 0;
			AttachCore(ref RootNodes , 0);

			bool AttachCore(ref NodeList baseNodes , int depth)
			{
				if(depth == path.Count)
				{
					var node = attachCount == 0 ? oldNode : oldNode.Clone();
					baseNodes.Add(node);
					++attachCount;
					return true;
				}
				var baseNode = baseNodes.Find(path[depth]);
				if(baseNode == null) return false;
				bool changed = false;
				for(int i = baseNode.SelectedValues.Count - 1; i >= 0; --i)
				{
					var nodes = baseNode.SelectedValues.GetAt(i).Value;
					var prevHead = nodes.Head;
					if(AttachCore(ref nodes , depth + 1))
					{
						changed = true;
						if(!ReferenceEquals(nodes.Head , prevHead))
							baseNode.SelectedValues.SetValueAt(i , nodes);
					}
				}
				if(!changed) return false;
				if(!baseNode.UpdateAllValuesSelected()) return false;
				return true;
			}
		}

		/// <summary>
		/// Under each value entry along the base path whose list lacks a node for field, adds the
		/// empty-value node built by Trim; entries still without nodes are removed, as are base
		/// nodes left without values.
		/// </summary>
		private void OnRelatedFieldAdded(DequeBuffer<ResourceInfoMapField> path , ResourceInfoMapField field)
		{
			DetachCore(ref RootNodes , 0);

			bool DetachCore(ref NodeList baseNodes , int depth)
			{
				if(depth == path.Count)
				{
					if(baseNodes.Find(field) == null)
						Trim(ref baseNodes , field);
					return true;
				}
				var baseNode = baseNodes.Find(path[depth]);
				if(baseNode == null) return false;
				bool changed = false;
				for(int i = baseNode.SelectedValues.Count - 1; i >= 0; --i)
				{
					var nodes = baseNode.SelectedValues.GetAt(i).Value;
					if(DetachCore(ref nodes , depth + 1))
					{
						if(nodes.Any())
							baseNode.SelectedValues.SetValueAt(i , nodes);
						else baseNode.SelectedValues.RemoveAt(i);
						changed = true;
					}
				}
				if(!changed)
					return false;
				if(baseNode.SelectedValues.Count == 0)
					baseNodes.Remove(baseNode);
				else if(!baseNode.UpdateAllValuesSelected())
					return false;
				return true;
			}
		}

		/// <summary>
		/// Adds a node selecting only the empty value of source, nesting such nodes for its related
		/// fields. Required fields get nothing, and a field with related fields gets nothing unless
		/// some related field produced a node.
		/// </summary>
		private static void Trim(ref NodeList baseNodes , ResourceInfoMapField source)
		{
			if(source.ValueRequired)
				return;
			var subNodes = new NodeList();
			if(source.HasRelated())
			{
				foreach(var related in source.RelatedFields)
					Trim(ref subNodes , related);
				if(!subNodes.Any())
					return;
			}
			var node = new Node(source);
			node.SelectedValues.Add(EmptyValue , subNodes);
			node.UpdateAllValuesSelected();
			baseNodes.Add(node);
		}

		/// <summary>
		/// Re-points resource field selections at the owner's current rate table: each selected
		/// rate element is replaced by the element for the same resource, or dropped when there is
		/// none or no table. Emptied nodes and entries are pruned upward along the path.
		/// </summary>
		internal void ProcessRelatedDirectRateTableChange()
		{
			if(!RootNodes.Any())
				return;
			var field = Owner.Fields.Resource;
			var path = BuildBasePath(field);
			var newElements = Owner.RateTableElements;
			Process(null , -1 , 0);

			// Returns true when this level changed in a way the parent must handle. A node keeping
			// values returns false if its flag didn't flip, ending further updates; an emptied
			// node is removed from RootNodes at the top, removes its whole parent entry when it is
			// the entry's only node, or else is unlinked with the list written back if its head
			// changed.
			bool Process(Node baseNode , int baseSlot , int depth)
			{
				var nodes = depth == 0 ? RootNodes
					: baseNode.SelectedValues.GetAt(baseSlot).Value;
				var node = nodes.Find(depth < path.Count ? path[depth] : field);
				if(node == null)
					return false;
				if(depth == path.Count)
				{
					// Rebuilt rather than edited in place because keys change; the same comparer
					// keeps lookups consistent.
					var selectedValues = new MapBuffer<IResourceInfoValue , NodeList>
						(node.SelectedValues.Count , node.SelectedValues.KeyComparer);
					foreach(var pair in node.SelectedValues)
					{
						var value = pair.Key;
						var nodeList = pair.Value;
						if(value is IResourceRateTableElement element)
						{
							var newElement = newElements?.Find(element.Resource);
							if(newElement == null)
								continue; // Removed
							value = newElement;
						}
						selectedValues.Add(value , nodeList);
					}
					node.SelectedValues = selectedValues;
				}
				else
				{
					bool changed = false;
					for(int ii = node.SelectedValues.Count - 1; ii >= 0; --ii)
						changed |= Process(node , ii , depth + 1);
					if(!changed) return false;
				}
				if(node.SelectedValues.Count > 0)
				{
					if(!node.UpdateAllValuesSelected(false))
						return false;
				}
				else if(depth == 0)
					RootNodes.Remove(node);
				else if(ReferenceEquals(node , nodes.Head) && node.Next == null)
					baseNode.SelectedValues.RemoveAt(baseSlot);
				else if(nodes.Remove(node))
					baseNode.SelectedValues.SetValueAt(baseSlot , nodes);
				return true;
			}
		}

		/// <summary>
		/// Removes value of field from every node for field along its base path, pruning upward
		/// like the other Process methods and recording each change in an undo command. The command
		/// is pushed only if something changed; if an exception escapes, recorded changes are
		/// undone before rethrowing.
		/// </summary>
		internal void ProcessRelatedFieldValueDelete(ResourceInfoMapField field ,
			IResourceInfoValue value , Transaction transaction)
		{
			if(!RootNodes.Any())
				return;
			var path = BuildBasePath(field);
			var undoCommand = new UndoFieldValueDeleteCommand(Owner);
			try
			{
				Process(null , -1 , 0);
				if(undoCommand.IsEmpty())
					return;
				transaction.Push(undoCommand , true);
			}
			catch
			{
				undoCommand.Execute();
				throw;
			}

			bool Process(Node baseNode , int baseSlot , int depth)
			{
				var nodes = depth == 0 ? RootNodes
					: baseNode.SelectedValues.GetAt(baseSlot).Value;
				var node = nodes.Find(depth < path.Count ? path[depth] : field);
				if(node == null)
					return false;
				if(depth == path.Count)
				{
					NodeList removedNode;
					if(node.SelectedValues.Remove(value , out removedNode))
						undoCommand.RemovedValues.Add((node , value , removedNode));
				}
				else
				{
					bool changed = false;
					for(int ii = node.SelectedValues.Count - 1; ii >= 0; --ii)
						changed |= Process(node , ii , depth + 1);
					if(!changed) return false;
				}
				if(node.SelectedValues.Count > 0)
				{
					// At the leaf the expected maximum is reduced by one for the value being
					// deleted. Only nodes whose flag flipped are recorded, because undo flips each
					// one back.
					if(!node.UpdateAllValuesSelected(depth == path.Count))
						return false;
					undoCommand.UpdatedNodes.Add(node);
				}
				else if(depth == 0)
				{
					RootNodes.Remove(node);
					undoCommand.RemovedRootNodes.Add(node);
				}
				else if(ReferenceEquals(node , nodes.Head) && node.Next == null)
				{
					var removedNode = baseNode.SelectedValues.RemoveAt(baseSlot);
					undoCommand.RemovedValues.Add((baseNode , removedNode.Key , removedNode.Value));
				}
				else
				{
					if(nodes.Remove(node))
						baseNode.SelectedValues.SetValueAt(baseSlot , nodes);
					// The key is read after the write-back; the slot still exists because the node
					// had siblings.
					undoCommand.RemovedSubNodes.Add((baseNode , baseNode.SelectedValues.GetAt(baseSlot).Key , node));
				}
				return true;
			}
		}

		/// <summary>
		/// Adjusts selections after field's value list changed. An added value only clears a fully
		/// selected node's flag when the value isn't already a key; a removed value is dropped; any
		/// other reason drops keys no longer accessible. Emptied nodes and entries are pruned
		/// upward.
		/// </summary>
		internal void ProcessRelatedFieldValuesChange(ResourceInfoMapField field ,
			CoreCollectionChangeReason reason , IResourceInfoValue value)
		{
			if(!RootNodes.Any())
				return;
			var path = BuildBasePath(field);
			Process(null , -1 , 0);

			bool Process(Node baseNode , int baseSlot , int depth)
			{
				var nodes = depth == 0 ? RootNodes
					: baseNode.SelectedValues.GetAt(baseSlot).Value;
				var node = nodes.Find(depth < path.Count ? path[depth] : field);
				if(node == null)
					return false;
				if(depth == path.Count)
				{
					switch(reason)
					{
					case CoreCollectionChangeReason.ItemAdded:
						if(node.SelectedValues.ContainsKey(value))
							return false;
						if(!node.AllValuesSelected)
							return false;
						// Returns at once so parents see a change, skipping the recomputation
						// below.
						node.AllValuesSelected = false;
						return true;
					case CoreCollectionChangeReason.ItemRemoved:
						node.SelectedValues.Remove(value);
						break;
					default:
						for(int ii = node.SelectedValues.Count - 1; ii >= 0; --ii)
							if(!((ICoreObject)node.SelectedValues.GetAt(ii).Key).IsAccessible())
								node.SelectedValues.RemoveAt(ii);
						break;
					}
				}
				else
				{
					bool changed = false;
					for(int ii = node.SelectedValues.Count - 1; ii >= 0; --ii)
						changed |= Process(node , ii , depth + 1);
					if(!changed)
						return false;
				}
				if(node.SelectedValues.Count > 0)
				{
					if(!node.UpdateAllValuesSelected())
						return false;
				}
				else if(depth == 0)
					RootNodes.Remove(node);
				else if(ReferenceEquals(node , nodes.Head) && node.Next == null)
					baseNode.SelectedValues.RemoveAt(baseSlot);
				else if(nodes.Remove(node))
					baseNode.SelectedValues.SetValueAt(baseSlot , nodes);
				return true;
			}
		}

		/// <summary>
		/// Decides whether the provider's value for field is allowed under the provider's values
		/// for its base fields. Candidate nodes for field are collected first; none means invalid,
		/// a single fully selected one means valid, and otherwise any candidate value must be
		/// selected in some candidate node.
		/// </summary>
		internal bool IsValueValid(ResourceInfoMapField field , Func<ResourceInfoMapField , object> values)
		{
			var selectedNodes = new DequeBuffer<Node>(0);
			GetSelectedNodes(field);
			// ReSharper disable once PossibleNullReferenceException
			if(selectedNodes.Count == 0)
				return false;
			if(selectedNodes.Count == 1 && selectedNodes[0].AllValuesSelected)
				return true;
			foreach(var value in GetValue())
				foreach(var node in selectedNodes)
					if(node.SelectedValues.ContainsKey(value))
						return true;
			return false;

			// Fills selectedNodes level by level from the root base field: for each previous
			// candidate and base value, the node for target under it is appended, then the
			// previous level's entries are removed from the front. A fully selected node replaces
			// all candidates and ends the level; it is then kept as the answer for levels below.
			void GetSelectedNodes(ResourceInfoMapField target)
			{
				if(target.BaseField == null)
				{
					var node = RootNodes.Find(target);
					if(node != null)
						selectedNodes.Add(node);
					return;
				}
				GetSelectedNodes(target.BaseField);
				int count = selectedNodes.Count;
				if(count == 0) return;
				if(count == 1 && selectedNodes[0].AllValuesSelected) return;
				foreach(var value in GetValue(target.BaseField))
					for(int ii = 0; ii < count; ++ii)
					{
						var node = selectedNodes[ii].Find(value , target);
						if(node == null) continue;
						if(node.AllValuesSelected)
						{
							selectedNodes.Clear();
							selectedNodes.Add(node);
							return;
						}
						selectedNodes.Add(node);
					}
				selectedNodes.RemoveRange(0 , count);
			}

			// Turns the provider's result into values to test. Null yields the empty value only
			// for a non-required field; an IResourceInfoValue is used as is; for the resource
			// field a Resource maps to its rate element and a ResourceClass or ResourceType to
			// every matching element; a rule of type None yields its value. Anything else yields
			// nothing.
			IEnumerable<IResourceInfoValue> GetValue(ResourceInfoMapField target = null)
			{
				target = target ?? @field;
				var valueObject = values?.Invoke(target);
				if(valueObject == null)
				{
					if(!target.ValueRequired)
						yield return null;
					yield break;
				}
				if(valueObject is IResourceInfoValue value)
				{
					yield return value;
					yield break;
				}
				if(target.IsResource())
				{
					var rates = target.Parent.RateTableElements;
					if(rates == null)
						yield break;
					if(valueObject is Resource resource)
					{
						value = rates.Find(resource);
						if(value != null)
							yield return value;
					}
					else if(valueObject is ResourceClass resourceClass)
					{
						foreach(var rate in rates.ItemsCore<IResourceRateTableElement>())
							if(ReferenceEquals(((IResourceClassProvider)rate).ResourceClass , resourceClass))
								yield return rate;
					}
					else if(valueObject is ResourceType resourceType)
					{
						foreach(var rate in rates.ItemsCore<IResourceRateTableElement>())
							if(rate.Resource.Type == resourceType)
								yield return rate;
					}
					yield break;
				}
				if(valueObject is ResourceFieldValueRule rule && rule.Rule == ResourceFieldRuleType.None)
					yield return rule.Value;
			}
		}

		/// <summary>
		/// Lists fields, starting from Owner.RelatedFields against RootNodes, whose values in
		/// target aren't selected under target's base values; includeRelated also lists each
		/// failing field's related fields. Returns true when nothing was listed.
		/// </summary>
		internal bool ValidateValues(ICoreResourceInfoValueContainer target ,
			out DequeBuffer<(ResourceInfoMapField TargetField , object TargetValue)> invalidValues , bool includeRelated = true)
		{
			invalidValues = new DequeBuffer<(ResourceInfoMapField TargetField , object TargetValue)>(0);
			ValidateValues(target , Owner.RelatedFields , RootNodes , ref invalidValues , includeRelated);
			return invalidValues.Count == 0;
		}

		/// <summary>
		/// A failing field stops the descent on its branch, so fields below it are reported only
		/// through includeRelated.
		/// </summary>
		private static void ValidateValues(ICoreResourceInfoValueContainer target , ResourceInfoMapRelatedFieldCollection fields ,
			NodeList nodes , ref DequeBuffer<(ResourceInfoMapField TargetField , object TargetValue)> invalidValues , bool includeRelated)
		{
			foreach(var field in fields)
			{
				var node = nodes.Find(field);
				var value = target.GetValue(field);
				if(node == null || !field.GetValue(value , out IResourceInfoValue resourceValue) ||
					!node.SelectedValues.TryGetValue(resourceValue , out NodeList subNodes))
				{
					invalidValues.Add((field , value));
					if(includeRelated)
						foreach(var relatedField in field.RelatedFields.GetAll())
							invalidValues.Add((relatedField , target.GetValue(relatedField)));
					continue;
				}
				ValidateValues(target , field.RelatedFields , subNodes , ref invalidValues , includeRelated);
			}
		}

		/// <summary>
		/// Expands the tree into every combination of selected values, one per mapping field,
		/// stored at each field's index in infoSet.Fields; resourceFilter, when given, skips values
		/// of the resource field only.
		/// </summary>
		internal ResourceMappingSet GetMappings(Func<IResourceInfoValue , bool> resourceFilter = null)
		{
			var infoSet = new ResourceMappingSet(Owner);
			if(infoSet.Fields.Count == 0) return infoSet;
			var valueSet = new IResourceInfoValue[infoSet.Fields.Count];
			var nextNodeStack = new DequeBuffer<Node>(0);
			int valueCount = 0;
			Process(Owner.RelatedFields , RootNodes);
			return infoSet;

			// Siblings are handled by continuation: before expanding head its next sibling is
			// pushed, and recursion reaching an empty sub-list pops and expands it. E.g. root
			// fields A and B without related fields: A is expanded with B pushed, each A value
			// hits an empty list, pops B, and each B value completes two values and emits. The
			// stack is restored after each head.
			void Process(ResourceInfoMapRelatedFieldCollection fields , NodeList nodes)
			{
				// Every field has a value, so a copy of the current combination is added.
				if(valueCount == valueSet.Length)
				{
					infoSet.Add(CloneHelper.CloneArray(valueSet));
					return;
				}
				// Technically we don't need to compare count of fields and nodes,
				// because if none of them is root, it means that they are related
				// BUT in case an empty mapping has been replicated on another
				// Proposal library with related fields already defined, fields
				// has to be switched to non-required So to remove this unnecessary
				// case because otherwise would need to account for this case
				// reporting the number of fields within a key
				if(fields.Count != nodes.Count()) return;
				var head = nodes.Head;
				bool pop = head == null;
				if(pop)
					head = nextNodeStack.Pop();
				if(head.Next != null)
					nextNodeStack.Push(head.Next);
				++valueCount;
				int index = infoSet.Fields.IndexOf(head.Field);
				var filter = head.Field.IsResource() ? resourceFilter : null;
				foreach(var node in head.SelectedValues)
				{
					if(filter != null && !filter(node.Key))
						continue;
					valueSet[index] = node.Key;
					Process(head.Field.RelatedFields , node.Value);
				}
				--valueCount;
				if(head.Next != null)
					nextNodeStack.Pop();
				if(pop)
					nextNodeStack.Push(head);
			}
		}

		/// <summary>
		/// True when a node for field exists under some value along its base path, or when a fully
		/// selected node on the way covers it.
		/// </summary>
		internal bool HasSelectedValues(ResourceInfoMapField field)
		{
			var path = BuildBasePath(field);
			// ReSharper disable once PossibleNullReferenceException
			return Process(RootNodes , 0);

			bool Process(NodeList nodes , int depth)
			{
				var node = nodes.Find(depth < path.Count ? path[depth] : field);
				if(node == null)
					return false;
				if(node.AllValuesSelected || ReferenceEquals(node.Field , field))
					return true;
				foreach(var selectedNodes in node.SelectedValues)
					if(Process(selectedNodes.Value , depth + 1))
						return true;
				return false;
			}
		}

		private static DequeBuffer<ResourceInfoMapField> BuildBasePath(ResourceInfoMapField field)
		{
			return BuildPath(field.BaseField);
		}

		/// <summary>
		/// Collects field and its base chain; callers treat index 0 as the root-most field, since
		/// they look it up in RootNodes first.
		/// </summary>
		private static DequeBuffer<ResourceInfoMapField> BuildPath(ResourceInfoMapField field)
		{
			var fields = new DequeBuffer<ResourceInfoMapField>(0);
			while(field != null)
			{
				fields.Push(field);
				field = field.BaseField;
			}
			return fields;
		}

		/// <summary>
		/// Passes every selected key, including null empty values, to the resolver, depth first.
		/// </summary>
		internal void ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			Process(RootNodes);
			void Process(NodeList nodes)
			{
				for(var node = nodes.Head; node != null; node = node.Next)
					foreach(var pair in node.SelectedValues)
					{
						resolver.Resolve(pair.Key);
						Process(pair.Value);
					}
			}
		}

		internal partial struct Helper
		{
			/// <summary>
			/// Buffer whose tree is changed, and the provider giving each field's current value.
			/// </summary>
			private ResourceInfoMapDataBuffer target;
			private Func<ResourceInfoMapField , IResourceInfoValue> values;

			/// <summary>
			/// Returned by reference so list changes such as a new head land in the buffer's field
			/// rather than a copy.
			/// </summary>
			ref NodeList RootNodes
			{
				get { return ref target.RootNodes; }
			}

			internal Helper(ResourceInfoMapDataBuffer target , Func<ResourceInfoMapField , IResourceInfoValue> values)
			{
				this.target = target;
				this.values = values;
			}

			/// <summary>
			/// A non-resource field's value must be a standard value from its value list; a
			/// resource field's value an element of the proposal's direct rate table or, where rate
			/// cards are supported, a labor category of the proposal. Null passes only for a
			/// non-required field; anything else throws.
			/// </summary>
			private IResourceInfoValue GetValue(ResourceInfoMapField field)
			{
				var value = GetValueCore(field);
				bool isValid = value != null ? ((Func<bool>)(() =>
				{
					if(!field.IsResource()) return value is IResourceFieldStandardValue standard &&
						ReferenceEquals(standard.ParentCollection , field.Field.ValueList);
					if(value is IResourceRateTableElement element) return ReferenceEquals(element.Parent ,
						field.ParentProposal.DirectRateTable);
					if(VALNOTEC.ProPricer.Data.DataModel.SupportsRateCard && value is LaborCategory rateCard) return ReferenceEquals(rateCard.Parent ,
						field.ParentProposal);
					return false;
				}))() : !field.ValueRequired;
				if(isValid) return value;
				throw new InvalidOperationException("The passed values provider is invalid.");
			}

			private IResourceInfoValue GetValueCore(ResourceInfoMapField field)
			{
				return values?.Invoke(field);
			}

			/// <summary>
			/// Tri-state: false when field has no node under the current base values, true when
			/// that node is fully selected, null for a partial selection. With allValues a partly
			/// selected node gives null; otherwise the current value must be selected, and a
			/// correlated value counts as true only when all its related nodes exist and are fully
			/// selected.
			/// </summary>
			public bool? IsSelected(ResourceInfoMapField field, bool allValues)
			{
				var node = FindSelectedNode(field);
				if(node == null)
					return false;
				if(node.AllValuesSelected)
					return true;
				if(allValues)
					return null;
				NodeList subNodes;
				if(!node.SelectedValues.TryGetValue(GetValueCore(field) , out subNodes))
					return false;
				int count = 0;
				for(var n = subNodes.Head; n != null; n = n.Next)
				{
					if(!n.AllValuesSelected)
						return null;
					++count;
				}
				if(count != node.MaxRelatedNodeCount())
					return null;
				return true;
			}

			/// <summary>
			/// Creates nodes along the current base values as needed, selects all of field's values
			/// or its current one, then refreshes flags upward until a level stops changing.
			/// Returns false when the field isn't selectable or nothing changed.
			/// </summary>
			public bool Select(ResourceInfoMapField field, bool allValues)
			{
				if(!field.IsSelectable())
					return false;
				var path = FindOrAddPath(field);
				if(allValues)
				{
					if(!path.Node.SelectAllValues())
						return false;
					// The node itself was refreshed by SelectAllValues, so refreshing starts at
					// its parent.
					path = path.Parent;
				}
				else
				{
					if(path.AllValuesSelected)
						return false;
					path.Node.SelectValue(GetValue(field));
				}
				while(path != null && path.Node.UpdateAllValuesSelected())
					path = path.Parent;
				return true;
			}

			/// <summary>
			/// Removes the current value, or with allValues the whole field, unless containers
			/// matching the current base values still use it; then only selections they don't use
			/// are pruned, and false is returned when nothing could be pruned.
			/// </summary>
			public bool Deselect(ResourceInfoMapField field , bool allValues)
			{
				// ReSharper disable once PossibleNullReferenceException
				var path = FindPath(field);
				if(path == null)
					return false;
				if(!allValues)
				{
					var value = GetValue(field);
					int slot = path.SelectedValues.IndexOfKey(value);
					if(slot < 0)
						return false;
					var targets = new DequeBuffer<ICoreResourceInfoValueContainer>(0);
					foreach(var container in target.ValueContainers)
						if(path.Match(container) && field.GetValue(container , out IResourceInfoValue currentValue) &&
							ReferenceEquals(currentValue , value))
							targets.Add(container);
					if(targets.Count == 0)
						path.SelectedValues.RemoveAt(slot);
					else if(!DeselectUnused(path.SelectedValues.GetAt(slot).Value , targets))
						return false;
				}
				else
				{
					var usageInfo = GetUsageInfo(path.Node , target.ValueContainers , path.Match);
					if(usageInfo.Count > 0)
					{
						if(!DeselectUnused(path.Node , usageInfo))
							return false;
						// Only part of the field was removed, so OnValueDeselected isn't told of a
						// whole-field deselection.
						allValues = false;
					}
				}
				OnValueDeselected(path , allValues);
				return true;
			}

			/// <summary>
			/// For each node in the list, keeps only values and sub-selections used by targets,
			/// clearing the flag on any node that lost something.
			/// </summary>
			private static bool DeselectUnused(NodeList nodes ,
				IEnumerable<ICoreResourceInfoValueContainer> targets)
			{
				bool changed = false;
				for(var node = nodes.Head; node != null; node = node.Next)
					if(DeselectUnused(node , GetUsageInfo(node , targets)))
					{
						node.AllValuesSelected = false;
						changed = true;
					}
				return changed;
			}

			/// <summary>
			/// Walks values from the end so RemoveAt doesn't skip entries; used values recurse with
			/// only the containers using them.
			/// </summary>
			private static bool DeselectUnused(Node node ,
				MapBuffer<IResourceInfoValue , DequeBuffer<ICoreResourceInfoValueContainer>> usageInfo)
			{
				bool changed = false;
				for(int ii = node.SelectedValues.Count - 1; ii >= 0; --ii)
				{
					DequeBuffer<ICoreResourceInfoValueContainer> containers;
					if(usageInfo.TryGetValue(node.SelectedValues.GetAt(ii).Key , out containers))
						changed |= DeselectUnused(node.SelectedValues.GetAt(ii).Value , containers);
					else
					{
						node.SelectedValues.RemoveAt(ii);
						changed = true;
					}
				}
				return changed;
			}

			/// <summary>
			/// Groups containers passing filter by their value for node's field, skipping those
			/// without one; e.g. three containers with values v, v, w give v two containers and w
			/// one.
			/// </summary>
			private static MapBuffer<IResourceInfoValue , DequeBuffer<ICoreResourceInfoValueContainer>>
				GetUsageInfo(Node node , IEnumerable<ICoreResourceInfoValueContainer> targets ,
					Func<ICoreResourceInfoValueContainer , bool> filter = null)
			{
				var result = new MapBuffer<IResourceInfoValue , DequeBuffer<ICoreResourceInfoValueContainer>>
					(node.SelectedValues.Count);
				foreach(var container in targets)
				{
					if(filter != null && !filter(container))
						continue;
					if(!node.Field.GetValue(container , out IResourceInfoValue value))
						continue;
					int index = result.IndexOfKey(value);
					if(index < 0)
						result.Add(value , new DequeBuffer<ICoreResourceInfoValueContainer> { container });
					else
					{
						var containers = result.GetAt(index).Value;
						containers.Add(container);
						result.SetValueAt(index , containers);
					}
				}
				return result;
			}

			/// <summary>
			/// Follows the current base values from the root, returning null when a level is
			/// missing; GetValue throws on an invalid value.
			/// </summary>
			private NodePath FindPath(ResourceInfoMapField field)
			{
				return field.BaseField == null
					? RootNodes.FindPath(field)
					: FindPath(field.BaseField)?.Find(GetValue(field.BaseField) , field);
			}

			/// <summary>
			/// Like FindPath, but creates missing nodes and value entries on the way.
			/// </summary>
			private NodePath FindOrAddPath(ResourceInfoMapField field)
			{
				return field.BaseField == null
					? RootNodes.FindOrAddPath(field)
					// ReSharper disable once PossibleNullReferenceException
					: FindOrAddPath(field.BaseField).FindOrAdd(GetValue(field.BaseField) , field);
			}

			/// <summary>
			/// Stops at a fully selected ancestor and returns it, as it covers every value below;
			/// uses raw provider values without validation.
			/// </summary>
			private Node FindSelectedNode(ResourceInfoMapField field)
			{
				if(field.BaseField == null)
					return RootNodes.Find(field);
				var node = FindSelectedNode(field.BaseField);
				if(node == null) return null;
				return node.AllValuesSelected
					? node
					: node.Find(GetValueCore(field.BaseField), field);
			}

			/// <summary>
			/// Node-only counterparts of FindPath and FindOrAddPath, with the same validation.
			/// </summary>
			private Node FindNode(ResourceInfoMapField field)
			{
				return field.BaseField == null
					? RootNodes.Find(field)
					: FindNode(field.BaseField)?.Find(GetValue(field.BaseField) , field);
			}

			private Node FindOrAddNode(ResourceInfoMapField field)
			{
				return field.BaseField == null
					? RootNodes.FindOrAdd(field)
					// ReSharper disable once PossibleNullReferenceException
					: FindOrAddNode(field.BaseField).FindOrAdd(GetValue(field.BaseField) , field);
			}
		}
	}
}
