/*
 * Models one resource set assigned to a task, where root assignments carry their own name and
 * spread and nested assignments carry a factor and derive their spread from the parent's spread.
 * Setting ResourceSet goes through SetResourceSet, which clones the buffer inside a child
 * transaction. When ProcessElements is on, it also rebuilds the child resources and nested sets
 * from the proposal's resource set table element. Reconcile instead edits the existing children in
 * place to match that table element. Data moves to and from DTOs in UpdateContent and PushContent,
 * gated by data flags. Changes flow down the tree through NotifyChildren and OnParentChanged,
 * which drop stored spreads.
 */
namespace VALNOTEC.ProPricer.Model
{
    using VALNOTEC.Core;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.ProPricer.Data.Core;
    using VALNOTEC.ProPricer.Data.Core.DTO;
    using VALNOTEC.ProPricer.Model.Core;
    using VALNOTEC.ProPricer.Model.Core.DataBuffers;
    using VALNOTEC.ProPricer.Model.Core.EditContexts;
    using VALNOTEC.ProPricer.Model.Core.EntityModels;
    using VALNOTEC.ProPricer.Model.Core.Managers;
    using VALNOTEC.ProPricer.Model.General;
    using VALNOTEC.ProPricer.Model.General.Rules;
    using VALNOTEC.ProPricer.Model.Operations;
    using VALNOTEC.ProPricer.Model.Replication;
    using System;
    using System.Linq;

    [BODescriptorType(typeof(ResourceSetAssignment.Descriptor))]
    public sealed class ResourceSetAssignment : BusinessEntity<Task, ResourceSetAssignmentCollection, ResourceSetAssignment, ResourceSetAssignmentData, ResourceSetAssignmentDataBuffer, ResourceSetAssignmentEditContext>.BMObject,
                                                ITaskInfoProvider, ISpreadContainer, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider,
                                                IFlexShiftTarget, IResourceAssignmentSource,
                                                INameProvider, ICopyProcessor<ResourceSetAssignment, CopyOptions>, ICopyable<ResourceSetAssignment>,
                                                ILibraryReferenceContainer, IAlgorithmChangeHandler
    {
        /// <summary>
        /// Child resource collection, created in OnInitializeNew or by UpdateContent when the
        /// Detail flag is present, and disposed in DisposeChildContent; outside code reaches it
        /// through Resources, which checks accessibility first.
        /// </summary>
        internal ResourceSetAssignmentResourceCollection resources;
        /// <summary>
        /// Iterated backwards by ReconcileResourceSets to delete unmatched nested sets; the public
        /// ResourceSets property instead resolves the sub-collection through SubEntityManager.
        /// </summary>
        internal ResourceSetAssignmentCollection resourceSets;

        /// <summary>
        /// Handles into the parent collection's name and resource-set indexes, which UpdateIndexes
        /// refreshes and ValidateUniqueKeyRule and GenerateName query.
        /// </summary>
        internal BOKeyIndex<String, ResourceSetAssignment>.Handle nameIndexHandle;
        internal BOKeyIndex<ResourceSet, ResourceSetAssignment>.Handle resourceSetIndexHandle;

        /// <summary>
        /// Private constructor; the instances used in this file come from collection AddNew calls.
        /// </summary>
        private ResourceSetAssignment() { }

        /// <summary>
        /// Casts the parent collection's manager through Object to the concrete manager that
        /// ResourceSets uses to resolve nested assignments.
        /// </summary>
        internal new ResourceSetAssignmentManager SubEntityManager { get { return (ResourceSetAssignmentManager)(Object)parentCollection.Manager; } }

        #region IBusinessEntity

        #region Modification
        /// <summary>
        /// Roots must have a name unused by any sibling, and nested assignments a resource set
        /// unused by any sibling; the first other item found under the same key fails the rule and
        /// fills errorInfo.
        /// </summary>
        internal override Boolean ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            // Indexes are refreshed first so the lookups below see current buffer values rather
            // than stale keys.
            EditManager.UpdateIndexes(parentCollection);

            if (IsRoot)
            {
                foreach (var item in parentCollection.nameIndex.FindAll(DataBuffer.Name))
                    if (item != this) { sender.SetErrorInfo(this, ref errorInfo); return false; }
            }
            else
            {
                foreach (var item in parentCollection.resourceSetIndex.FindAll(DataBuffer.ResourceSet))
                    if (item != this) { sender.SetErrorInfo(this, ref errorInfo); return false; }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Keeps both parent-collection indexes in step with this item's current Name and
        /// ResourceSet after the base indexes.
        /// </summary>
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();

            parentCollection.nameIndex.Update(this);
            parentCollection.resourceSetIndex.Update(this);
        }

        #region StateManagement
        /// <summary>
        /// The resource collection must exist before defaults are applied; only a root gets a fresh
        /// spread, since nested spreads are calculated from the parent.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            ResourceSetAssignmentResourceCollection.Initialize(ref resources, this);

            DataBuffer.InitializeDefaults();

            if (IsRoot) Spread.InitializeNew();
        }

        /// <summary>
        /// A nested assignment opened while its parent is editing takes over the parent's
        /// ProcessElements flag, so setting its ResourceSet follows the parent's choice about
        /// rebuilding details.
        /// </summary>
        protected override void InitializeEditContext()
        {
            base.InitializeEditContext();

            ResourceSetAssignment parent = ParentResourceSet;
            if (parent != null && parent.IsEditing())
                this.editContext.ProcessElements = parent.editContext.ProcessElements;
        }

        /// <summary>
        /// Each part of the DTO is applied only when its flag is present: Master sets name,
        /// resource set and factor, spread applies to roots only, and Detail creates or updates the
        /// resource collection.
        /// </summary>
        protected override void UpdateContent(ResourceSetAssignmentData source)
        {
            if (source.dataFlags[CoreDataFlags.Master])
            {
                dataBuffer.Name = source.Name;
                // The DTO holds only an id, so the resource set object is looked up in this
                // entity's library.
                dataBuffer.ResourceSet = this.GetLibrary().ResourceSets.Resolve(source.ResourceSetId);
                dataBuffer.Factor = source.Factor;
            }

            if (IsRoot) Spread.UpdateContent(source.Spread, (CoreDataFlags)source.dataFlags);

            if (source.GetDataFlags(CoreDataFlags.Detail))
                ResourceSetAssignmentResourceCollection.InitializeOrUpdate(ref resources, this, source.Resources);
        }

        /// <summary>
        /// The parent link is written for every nested assignment regardless of flags; the other
        /// parts mirror UpdateContent and are written only when their flag is requested.
        /// </summary>
        protected override void PushContent(ResourceSetAssignmentData target)
        {
            if (ParentResourceSet != null)
                target.ParentResourceSetId = ParentResourceSet.Id;

            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.Name = dataBuffer.Name;
                target.ResourceSetId = dataBuffer.ResourceSet.Id;
                target.Factor = dataBuffer.Factor;
            }

            if (IsRoot) Spread.PushContent(ref target.Spread, (CoreDataFlags)target.dataFlags);

            if (target.GetDataFlags(CoreDataFlags.Detail))
                target.Resources = resources.GetContent();
        }

        /// <summary>
        /// Compares the working buffer with the original captured at BeginEdit; spread master data
        /// and distribution are tracked as separate flags, and only for roots, since nested spreads
        /// are derived.
        /// </summary>
        protected override void UpdateModificationFlags()
        {
            editContext.SetModificationFlags(CoreDataFlags.Master, !this.dataBuffer.MasterDataEquals(editContext.OriginalDataBuffer));

            if (IsRoot)
            {
                editContext.SetModificationFlags(CoreDataFlags.SpreadInfo, !this.dataBuffer.Spread.MasterDataEquals(editContext.OriginalDataBuffer.Spread));
                editContext.SetModificationFlags(CoreDataFlags.Distribution, !this.dataBuffer.Spread.DistributionDataEquals(editContext.OriginalDataBuffer.Spread));
            }
        }


        /// <summary>
        /// Any edit to the resources collection marks the Detail part as modified, so it counts as
        /// a change of this assignment before the base handling runs.
        /// </summary>
        protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
        {
            if (sender == resources)
            {
                editContext.SetModificationFlags(CoreDataFlags.Detail, true);
            }

            base.OnChildCollectionEdited(sender, e);
        }

        /// <summary>
        /// Resources are deleted under the same undo context before the base class removes the
        /// rest.
        /// </summary>
        protected override void DeleteChildContent(IUndoContext undoContext)
        {
            CoreComponent.DeleteChildContent(resources, undoContext);

            base.DeleteChildContent(undoContext);
        }

        /// <summary>
        /// Disposes and clears the resource collection field before base disposal.
        /// </summary>
        protected override void DisposeChildContent()
        {
            CoreComponent.Dispose(ref resources);

            base.DisposeChildContent();
        }

        /// <summary>
        /// A root applies its pending spread changes before the base commit, so the committed
        /// buffer includes them.
        /// </summary>
        protected override void OnEditCommiting()
        {
            if (IsRoot) Spread.ApplySpread();

            base.OnEditCommiting();
        }

        /// <summary>
        /// After commit, children are told the parent changed so nested spreads are dropped and
        /// recalculated from the new values.
        /// </summary>
        protected override void OnEditCommited()
        {
            base.OnEditCommited();

            NotifyChildren();
        }

        /// <summary>
        /// Outside an edit, children are notified at once; during an edit, notification waits for
        /// OnEditCommited.
        /// </summary>
        protected override void OnChanged()
        {
            if (!IsEditing()) NotifyChildren();
            base.OnChanged();
        }
        #endregion

        #region Validation
        /// <summary>
        /// Every instance shares the one static rule array built in Rules.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return Rules.GetRules();
        }
        #endregion
        #endregion

        /// <summary>
        /// Returns null when the proposal's resource set table does not contain the set;
        /// EnsureValidValue and the cross-destination copy path turn that into an exception.
        /// </summary>
        private ResourceSetTableElement GetTableElement(ResourceSet value)
        {
            return ParentProposal.ResourceSetTable.Elements.Find(value);
        }

        #region IConstrainingPeriodProvider Members
        /// <summary>
        /// Both the constraining period and its source come from the parent task.
        /// </summary>
        public IPeriodProvider ConstrainingPeriodSource { get { return ParentTask; } }
        public TimePeriod ConstrainingPeriod { get { return ParentTask.Period; } }
        #endregion

        #region ITimescaledConstrainingPeriodProvider Members
        /// <summary>
        /// The timescaled period is taken from the parent task as well.
        /// </summary>
        public TimePeriod TimescaledConstrainingPeriod { get { return ParentTask.TimescaledPeriod; } }
        #endregion

        #region Object Model
        /// <summary>
        /// Parent, task and parent resource set are all read from the owning collection.
        /// </summary>
        public new CoreObject Parent { get { return ParentCollection.Parent; } }

        public new Task ParentTask { get { return ParentCollection.ParentTask; } }
        Task ITaskInfoProvider.Task { get { return ParentTask; } }

        public ResourceSetAssignment ParentResourceSet { get { return ParentCollection.ParentResourceSet; } }

        /// <summary>
        /// An assignment with no parent resource set is a root; several properties and rules switch
        /// on this.
        /// </summary>
        public Boolean IsRoot { get { return ParentResourceSet == null; } }

        /// <summary>
        /// Walks up the ParentResourceSet chain until it reaches an assignment with no parent; a
        /// root returns itself.
        /// </summary>
        public ResourceSetAssignment RootResourceSet
        {
            get
            {
                ResourceSetAssignment value = this;
                while (true)
                {
                    ResourceSetAssignment parent = value.ParentResourceSet;
                    if (parent == null) break;
                    value = parent;
                }
                return value;
            }
        }

        /// <summary>
        /// Counts this assignment plus each ancestor, so a root is 1. Example: for a child of a
        /// root, the loop finds the root (value becomes 2), then finds null and returns 2.
        /// </summary>
        public Int32 Level
        {
            get
            {
                Int32 value = 1;
                for (ResourceSetAssignment parent = this; ; ++value)
                {
                    parent = parent.ParentResourceSet;
                    if (parent == null) return value;
                }
            }
        }

        /// <summary>
        /// Goes through the shared descriptor, so descriptor logic such as validation and the
        /// ResourceSet setter's routing to SetResourceSet applies to plain property access.
        /// </summary>
        public String Name { get { return Properties.NameProperty.GetDescriptor().GetValue(this); } set { Properties.NameProperty.GetDescriptor().SetValue(this, value); } }

        public ResourceSet ResourceSet { get { return Properties.ResourceSetProperty.GetDescriptor().GetValue(this); } set { Properties.ResourceSetProperty.GetDescriptor().SetValue(this, value); } }

        public Double? Factor { get { return Properties.FactorProperty.GetDescriptor().GetNullableValue(this); } set { Properties.FactorProperty.GetDescriptor().SetNullableValue(this, value); } }

        /// <summary>
        /// Returns a new SpreadInfoImp wrapper on each call; the state lives in this entity's
        /// buffer and edit context.
        /// </summary>
        public SpreadInfo Spread { get { return new SpreadInfoImp(this); } }

        public ResourceSetAssignmentResourceCollection Resources
        {
            get
            {
                EnsureIsAccessible();
                return resources;
            }
        }

        /// <summary>
        /// Nested assignments are resolved by the manager on each access rather than held in a
        /// field.
        /// </summary>
        public ResourceSetAssignmentCollection ResourceSets { get { return SubEntityManager.ResolveSubCollection(this); } }

        /// <summary>
        /// Reads true when not editing; the value lives in the edit context, so a setting lasts
        /// only for the current edit, and the setter requires an open edit.
        /// </summary>
        public Boolean ProcessElements
        {
            get
            {
                if (!IsEditing()) return true;
                return editContext.ProcessElements;
            }
            set
            {
                EnsureIsEditing();
                editContext.ProcessElements = value;
            }
        }

        /// <summary>
        /// Runs inside an accessible scope and requires that no edit is open; it opens its own edit
        /// with property security suppressed, and any failure cancels the edit and rethrows, so
        /// nothing is left half applied.
        /// </summary>
        public void Reconcile()
        {
            using (OpenAccessibleScope())
            {
                EnsureStateCondition(!IsEditing());
                BeginEdit();
                try
                {
                    using (SecurityContext.CurrentScope.SuppressPropertySecurity())
                    {
                        ReconcileCore();
                    }

                    EndEdit();
                }
                catch
                {
                    CancelEdit();
                    throw;
                }
            }
        }

        /// <summary>
        /// Looks up the table element for the current resource set, then reconciles resources and
        /// nested sets; existing nested sets call this again recursively.
        /// </summary>
        private void ReconcileCore()
        {
            var tableElement = GetTableElement(ResourceSet);

            ReconcileResources(tableElement);
            ReconcileResourceSets(tableElement);
        }

        /// <summary>
        /// For each Resource element in the table, an existing resource with the same identity is
        /// edited, or a new one is added, then its factor and learning curve are updated. Example:
        /// with resources A and B and table elements B and C, B is updated, C is added and A is
        /// deleted.
        /// </summary>
        private void ReconcileResources(ResourceSetTableElement tableElement)
        {
            var tableElementDetails = tableElement.Elements.items.Where(item => item.Category == ResourceSetElementType.Resource);
            // Starts holding every current resource; each matched or added one is removed in the
            // loop, leaving only the resources no table element matched.
            var buffer = new SetBuffer<ResourceSetAssignmentResource>(resources.items);

            foreach (var tableElementDetail in tableElementDetails)
            {
                var resource = FindResource(tableElementDetail.DataBuffer.Resource);
                var resourceExists = resource != null;
                if (resourceExists)
                {
                    resource.BeginEdit();
                }
                else
                {
                    resource = resources.AddNew();
                }
                try
                {
                    // Existing resources keep their resource identity; only new ones also receive
                    // it from the table element.
                    UpdateResource(resource, tableElementDetail, resourceExists);
                    resource.EndEdit();
                }
                catch
                {
                    resource.CancelEdit();
                    throw;
                }
                buffer.Remove(resource);
            }

            foreach (var resource in buffer)
            {
                resource.Delete();
            }

        }

        /// <summary>
        /// Matches nested sets by resource set, and opens existing or new ones within this
        /// assignment's edit context so their edits belong to the current edit. Matched sets are
        /// reconciled recursively; new sets get their ResourceSet assigned. Both get the table
        /// factor.
        /// </summary>
        private void ReconcileResourceSets(ResourceSetTableElement tableElement)
        {

            var tableElementDetails = tableElement.Elements.items.Where(item => item.Category == ResourceSetElementType.ResourceSet);
            // Collects the nested sets kept or created in the loop; any sibling not in it is
            // deleted afterwards.
            var buffer = new SetBuffer<ResourceSetAssignment>(0);
            var resourceSets = ResourceSets;

            foreach (var tableElementDetail in tableElementDetails)
            {
                var resourceSet = resourceSets.Find(tableElementDetail.ResourceSet);
                var resourceSetExists = resourceSet != null;
                if (resourceSetExists)
                {
                    resourceSet.BeginEdit(editContext);

                }
                else
                {
                    resourceSet = resourceSets.AddNew(editContext);
                }
                try
                {
                    if (resourceSetExists)
                    {
                        resourceSet.ReconcileCore();
                    }
                    else
                    {
                        // Assigning ResourceSet goes through SetResourceSet, which may load the
                        // new set's own details from the table.
                        resourceSet.ResourceSet = tableElementDetail.ResourceSet;
                    }
                    resourceSet.Factor = tableElementDetail.Factor;
                    resourceSet.EndEdit(editContext);
                }
                catch
                {
                    resourceSet.CancelEdit(editContext);
                    throw;
                }
                buffer.Add(resourceSet);
            }

            // Walks backwards, so any removal during the loop does not shift the items still to be
            // visited.
            for (var i = this.resourceSets.Count - 1; i >= 0; i--)
            {
                var resourceSet = this.resourceSets[i];
                if (!buffer.Contains(resourceSet))
                {
                    resourceSet.Delete();
                }
            }
        }

        /// <summary>
        /// A resource matches when it refers to the same source object by reference and its field
        /// values are equal; returns null otherwise.
        /// </summary>
        private ResourceSetAssignmentResource FindResource(ResourceIdentityBuffer source)
        {
            foreach (var item in resources.items)
            {
                if (ReferenceEquals(source.Source, item.DataBuffer.AssignmentInfo.Resource)
                    && source.Fields.Equals(item.DataBuffer.AssignmentInfo.ResourceFields))
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Sets the resource, copies the table's field values into the assignment info, and
        /// invalidates rules so validation reflects the new identity.
        /// </summary>
        private void UpdateResourceInfo(ResourceSetAssignmentResource target, ResourceSetTableElementDetail source)
        {
            target.Info.Resource = source.Resource;
            source.DataBuffer.Resource.Fields.CopyTo(target.DataBuffer.AssignmentInfo.ResourceFields);
            target.InvalidateRules();
        }

        /// <summary>
        /// Factor and learning curve come from the table in every case; identity is written only
        /// when existing is false.
        /// </summary>
        private void UpdateResource(ResourceSetAssignmentResource target, ResourceSetTableElementDetail source, Boolean existing)
        {
            target.DataBuffer.Factor = source.Factor;
            target.DataBuffer.LearningCurve.Definition = source.DataBuffer.LearningCurve;
            if (!existing)
                this.UpdateResourceInfo(target, source);
        }
        #endregion

        #region ICopyProcessor Members
        /// <summary>
        /// Uses CopyOptions.Default.
        /// </summary>
        public void CopyTo(ResourceSetAssignment target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }

        public void CopyTo(ResourceSetAssignment target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Does nothing unless options.Content is set. Content is exported, adjusted for the
        /// destination and imported into the target. Resources are rebuilt one by one when the
        /// destinations differ. The target's nested sets are then replaced by recursive copies.
        /// </summary>
        void ICopyProcessor<ResourceSetAssignment, CopyOptions>.CopyTo(ResourceSetAssignment target, CopyOptions options)
        {
            if (!options.Content) return;

            var copyOp = target.editContext.GetService<TaskCopyOperation>();
            // The result decides which of the two paths below applies.
            Boolean sameDestination = CopyUtils.EnsureCorrectContext(copyOp, this, target);

            var buffer = ExportContent();

            if (!sameDestination)
            {
                // When destinations differ, the target's proposal table must contain this resource
                // set; the exported resources are cleared and rebuilt individually below.
                if (target.GetTableElement(ResourceSet) == null)
                    throw new BOPropertyException(target, Properties.ResourceSetProperty.GetDescriptor(), BOPropertyExceptionMessage.ResourceSet_NotInProposalTable);

                buffer.Resources.Items.Clear();
            }
            else if (ParentTask != target.ParentTask)
            {
                // Within the same destination but another task, the spread is adjusted only when
                // the target task's period does not include this one's.
                var destinationPeriod = target.ConstrainingPeriod;
                if (!destinationPeriod.Includes(this.ConstrainingPeriod))
                {
                    var tableInfo = target.ParentProposal.TimescaleInfoInternal;
                    TaskCopyOperation.Adjust(ref buffer.Spread, destinationPeriod, tableInfo);
                }
            }

            // A subtractive merge negates the spread before import.
            if (CopyUtils.SubtractiveMerge(copyOp)) TaskCopyOperation.Negate(ref buffer.Spread);

            target.ImportContent(buffer, CoreDataFlags.None);

            if (!sameDestination)
            {
                // Each resource copy is committed on its own; a failure cancels that one resource
                // and is passed to the copy operation, and the loop continues.
                foreach (var item in Resources.items)
                {
                    var newResource = target.Resources.AddNew();
                    try
                    {
                        copyOp.TrySetInfoProperties(item.Info, newResource.Info, true);

                        // Currency is copied only when the source has one; otherwise the new
                        // resource keeps its own.
                        if (item.DataBuffer.AssignmentInfo.Currency != null)
                            newResource.DataBuffer.AssignmentInfo.Currency = item.DataBuffer.AssignmentInfo.Currency;

                        foreach (var fieldValue in item.Info.ResourceFields)
                            newResource.Info.ResourceFields[fieldValue.Key] = fieldValue.Value;

                        // Fee is copied only when the data model has no rate card support.
                        if (!DataModel.SupportsRateCard)
                            newResource.Info.Fee = item.Info.Fee;

                        copyOp.SetProposalFields(item.Info, newResource.Info);

                        newResource.Factor = item.Factor;
                        newResource.DataBuffer.LearningCurve = item.DataBuffer.LearningCurve;

                        newResource.EndEdit();
                    }
                    catch (Exception ex)
                    {
                        newResource.CancelEdit();
                        copyOp.OnException(ex, item);
                    }
                }
            }

            // The target's existing nested sets are removed first, so the result mirrors this
            // assignment's nested sets.
            target.ResourceSets.DeleteAll();
            foreach (var resourceSet in ResourceSets.items)
            {
                var newResourceSet = target.ResourceSets.AddNew();
                try
                {
                    // Element processing is switched off on the target's edit context; nested
                    // assignments created while the target edits take this flag over in
                    // InitializeEditContext.
                    target.EditContext.ProcessElements = false;
                    resourceSet.CopyTo(newResourceSet);
                    newResourceSet.EndEdit();
                }
                catch (Exception ex)
                {
                    newResourceSet.CancelEdit();
                    // Without a copy operation the failure is rethrown; with one it is reported
                    // and copying goes on with the next nested set.
                    if (copyOp != null)
                        copyOp.OnException(ex, resourceSet);
                    else throw ex;
                }
            }
        }

        #endregion

        /// <summary>
        /// Drops the stored spread; the factor setter and SpreadInfoImp.InvalidateCalculation route
        /// here, and CalculateCore writes a new one from the parent's spread.
        /// </summary>
        private void InvalidateSpread()
        {
            dataBuffer.Spread = null;
        }

        /// <summary>
        /// Drops the spread, then raises OnChanged, which outside an edit notifies this
        /// assignment's own children, so the invalidation cascades down the tree.
        /// </summary>
        private void OnParentChanged()
        {
            InvalidateSpread();

            OnChanged();
        }

        /// <summary>
        /// Both child resources and nested assignments receive OnParentChanged.
        /// </summary>
        private void NotifyChildren()
        {
            foreach (var component in Resources.items) component.OnParentChanged();
            foreach (var component in ResourceSets.items) component.OnParentChanged();
        }

        /// <summary>
        /// Only a root shifts its spread; nested spreads follow because they are derived from the
        /// parent.
        /// </summary>
        void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
        {
            if (IsRoot) Spread.FlexShift(operation);
        }

        /// <summary>
        /// Adds a new resource in this edit context for every Resource element, with full identity;
        /// a failure cancels that resource and rethrows, ending the load.
        /// </summary>
        private void LoadResources(ResourceSetTableElement tableElement)
        {
            foreach (var tableElementDetail in tableElement.Elements.items)
            {
                if (tableElementDetail.Category == ResourceSetElementType.Resource)
                {
                    var resource = resources.AddNew(editContext);
                    try
                    {
                        UpdateResource(resource, tableElementDetail, false);
                        resource.EndEdit(editContext);
                    }
                    catch
                    {
                        resource.CancelEdit(editContext);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a nested assignment for every ResourceSet element; setting its ResourceSet runs
        /// SetResourceSet on the child, so detail loading can recurse down the table, while
        /// EnsureValidValue rejects a set already held by an ancestor.
        /// </summary>
        private void LoadResourceSets(ResourceSetTableElement tableElement)
        {
            foreach (var tableElementDetail in tableElement.Elements.items)
            {
                if (tableElementDetail.Category == ResourceSetElementType.ResourceSet)
                {
                    var resourceSet = ResourceSets.AddNew(editContext);
                    try
                    {
                        resourceSet.ResourceSet = tableElementDetail.ResourceSet;
                        resourceSet.Factor = tableElementDetail.Factor;
                        resourceSet.EndEdit(editContext);
                    }
                    catch
                    {
                        resourceSet.CancelEdit(editContext);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Works on a clone of the buffer inside a child transaction, so a failure can restore the
        /// old buffer and roll back. A root without a name gets a generated unique one. Validation
        /// is invalidated whether the call succeeds or fails.
        /// </summary>
        private void SetResourceSet(ResourceSet value)
        {
            var oldBuffer = dataBuffer;
            var transaction = editContext.BeginChildTransaction();
            try
            {
                dataBuffer = (ResourceSetAssignmentDataBuffer)dataBuffer.Clone();

                dataBuffer.ResourceSet = value;
                if (value != null
                    && IsRoot
                    && dataBuffer.Name == null) dataBuffer.Name = GenerateName(value.Name);

                // With ProcessElements on, all nested sets and resources are replaced by those of
                // the new set's table element; with it off, the existing details are kept.
                if (editContext.ProcessElements)
                {
                    DeleteDetails();
                    AddDetails();
                }
                transaction.Commit();
            }
            catch
            {
                // The reference check covers a failure before the clone was assigned, when there
                // is no clone to dispose.
                if (!ReferenceEquals(dataBuffer, oldBuffer))
                {
                    dataBuffer.Dispose();
                    dataBuffer = oldBuffer;
                }

                transaction.Rollback();
                throw;
            }
            finally
            {
                ValidationManager.Invalidate();
            }
        }

        /// <summary>
        /// Nested sets are deleted within this edit context, then the resource collection is
        /// cleared.
        /// </summary>
        private void DeleteDetails()
        {
            ResourceSets.DeleteAll(EditContext);
            Resources.Clear();
        }

        /// <summary>
        /// Does nothing for a null resource set; otherwise nested sets are loaded before resources,
        /// with property security suppressed.
        /// </summary>
        private void AddDetails()
        {
            var resourceSet = dataBuffer.ResourceSet;
            if (resourceSet == null) return;

            var tableElement = GetTableElement(resourceSet);
            using (SecurityContext.CurrentScope.SuppressPropertySecurity())
            {
                LoadResourceSets(tableElement);
                LoadResources(tableElement);
            }
        }

        /// <summary>
        /// Appends 1, 2, ... until the name is absent from the name index, cutting the base so the
        /// result stays within 255 characters. Example: with "Crew" and "Crew1" taken, "Crew2" is
        /// returned. The cut base is kept, so later tries only shorten it further.
        /// </summary>
        private String GenerateName(String baseName)
        {
            var name = baseName;
            // Indexes are refreshed first so names held by siblings under edit are counted.
            UpdateIndexes();
            for (Int32 i = 1; parentCollection.nameIndex.FindAll(name).Any(); ++i)
            {
                var suffix = i.ToString();
                if (baseName.Length + suffix.Length > 255)
                    baseName = baseName.Substring(0, 255 - suffix.Length);

                name = baseName + suffix;
            }

            return name;
        }

        #region IResourceAssignmentSource Members
        /// <summary>
        /// Identifies this source as a resource set.
        /// </summary>
        public ResourceAssignmentSourceType Type { get { return ResourceAssignmentSourceType.ResourceSet; } }
        /// <summary>
        /// The title is always the root assignment's name, even for nested assignments.
        /// </summary>
        String IResourceAssignmentSource.Title { get { return RootResourceSet.Name; } }
        #endregion

        #region INameProvider Members
        /// <summary>
        /// Roots report their own name; nested assignments, whose Name is undefined, report the
        /// resource set's name.
        /// </summary>
        String INameProvider.Name { get { return IsRoot ? Name : ResourceSet.GetNameOrDefault(); } }
        #endregion

        #region ILibraryReferenceContainer Members
        /// <summary>
        /// Resolves the resource set reference, a root's spread references and those of the
        /// resources.
        /// </summary>
        void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
        {
            resolver.Resolve(dataBuffer.ResourceSet);
            if (IsRoot) Spread.ResolveReferences(resolver);
            resources.ResolveReferences(resolver);
        }
        #endregion

        #region IAlgorithmChangeHandler Members
        /// <summary>
        /// Forwards the change to the resources, and returns early when the collection has not been
        /// created yet.
        /// </summary>
        void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context)
        {
            var resources = this.resources;
            if (resources == null) return;
            resources.OnAlgorithmChanged(context);
        }
        #endregion

        #region Nested type: DataFlags		
        /// <summary>
        /// Maps this entity's data parts onto core flags; Resources is the Detail flag, and All
        /// combines master, spread info, detail and distribution.
        /// </summary>
        internal abstract class DataFlags : BusinessEntity.DataFlags
		{
			public const CoreDataFlags SpreadInfo     = CoreDataFlags.SpreadInfo;
			internal const CoreDataFlags Distribution = CoreDataFlags.Distribution;
			internal const CoreDataFlags Resources    = CoreDataFlags.Detail;
			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.SpreadInfo  | CoreDataFlags.Detail | CoreDataFlags.Distribution;
		}
		#endregion
		#region Nested type: Descriptor
		/// <summary>
		/// Name, ResourceSet and Factor are answered first, then spread property ids, and any other
		/// id falls back to the base descriptor.
		/// </summary>
		public sealed class Descriptor : BODescriptor
		{
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
                if (propertyId == PropertyIds.Name) return Properties.NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.ResourceSet) return Properties.ResourceSetProperty.GetDescriptor();
                if (propertyId == PropertyIds.Factor) return Properties.FactorProperty.GetDescriptor();

                IBOPropertyDescriptor result;
                if ((result = SpreadInfo.TryGetDescriptor(propertyId)) != null) return result;

                return base.GetPropertyDescriptor(propertyId);
			}
		}
		#endregion

        #region Nested type: Rules
        /// <summary>
        /// The shared rules: Name required (only for roots, per NameProperty), ResourceSet
        /// required, sibling uniqueness, and a valid start and end period.
        /// </summary>
        public abstract class Rules
        {
            private readonly static BOValidationRule[] rules = 
            {
                new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()), 
                new BORequiredPropertyRule(Properties.ResourceSetProperty.GetDescriptor()), 
                new UniqueKeyRule(), 
                new BOPeriodRule(SpreadInfo.StartDateProperty.GetDescriptor(), SpreadInfo.EndDateProperty.GetDescriptor())
            };

            public sealed class UniqueKeyRule : BOUniqueKeyRule
            {
                private Properties.NameProperty nameProperty = Properties.NameProperty.GetDescriptor();
                private Properties.ResourceSetProperty resourceSetProperty = Properties.ResourceSetProperty.GetDescriptor();

                /// <summary>
                /// Top-level sets differ by name, ignoring case; nested sets by resource set.
                /// </summary>
                internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
                {
                    var target = (ResourceSetAssignment)component;
                    // Scans the siblings directly instead of using the indexes; the first
                    // conflicting sibling fails the rule.
                    foreach (ResourceSetAssignment other in component.ParentCollection.GetInternalIterator())
                    {
                        if (!ReferenceEquals(other, component) && (target.IsRoot
                        ? string.Equals(nameProperty.GetValue(other), nameProperty.GetValue(target), StringComparison.OrdinalIgnoreCase)
                        : ReferenceEquals(resourceSetProperty.GetValue(other), resourceSetProperty.GetValue(target))))
                        {
                            SetErrorInfo(component, ref errorInfo);
                            return false;
                        }
                    }
                    return true;
                }


                internal UniqueKeyRule() { }

                /// <summary>
                /// The rule is re-evaluated only when the name or the resource set changes.
                /// </summary>
                protected override Boolean CoreIsDependentOf(BOPropertyId propertyId)
                {
                    return propertyId.IsAnyOf(nameProperty.Id, resourceSetProperty.Id);
                }

                /// <summary>
                /// Marks only the property that forms the key: Name for roots and ResourceSet for
                /// nested assignments.
                /// </summary>
                internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, String errorMessage)
                {
                    errorInfo.Message = errorMessage;
                    var target = (ResourceSetAssignment)component;

                    if (target.IsRoot) errorInfo.InvalidProperties.Add(nameProperty.Id, nameProperty.GetDescription(target), nameProperty.GetGenericValue(target), null);
                    else errorInfo.InvalidProperties.Add(resourceSetProperty.Id, resourceSetProperty.GetDescription(target), resourceSetProperty.GetGenericValue(target), null);
                }
            }

            internal static BOValidationRule[] GetRules() { return rules; }
        }
        #endregion

		#region Nested type: Properties
		public abstract class Properties : BusinessObject.Properties
		{
			#region Nested type: NameProperty
			/// <summary>
			/// For a given component, Name is undefined for nested assignments and required for
			/// roots; the context-level overloads return dynamic attributes.
			/// </summary>
			public sealed class NameProperty : BONamePropertyDescriptor<ResourceSetAssignment>
			{
				private NameProperty()
				{ }
                protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }
                protected override Boolean CoreIsUndefined(ResourceSetAssignment component)
				{ return !component.IsRoot; }

                protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(false);
                }
                protected override Boolean CoreIsRequired(ResourceSetAssignment component)
				{ return component.IsRoot; }
                protected override BOPropertyValue<String> CoreGetValue(ResourceSetAssignment component)
                { return component.dataBuffer.Name; }
                protected override void CoreSetValue(ResourceSetAssignment component, BOPropertyValue<String> value)
                { component.dataBuffer.Name = value.Value; }

				public static NameProperty GetDescriptor() { return sharedDescriptor; }

                private readonly static NameProperty sharedDescriptor = new NameProperty();
			}
			#endregion
			#region Nested type: ResourceSetProperty
			/// <summary>
			/// Always required; writes go through SetResourceSet rather than straight into the
			/// buffer.
			/// </summary>
			public sealed class ResourceSetProperty : BOReferencePropertyDescriptor<ResourceSetAssignment, ResourceSet>
			{
                private ResourceSetProperty() : base(PropertyIds.ResourceSet) { }
                protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }
                protected override BOPropertyValue<ResourceSet> CoreGetValue(ResourceSetAssignment component)
				{ return component.dataBuffer.ResourceSet; }
                protected override void CoreSetValue(ResourceSetAssignment component, BOPropertyValue<ResourceSet> value)
				{ component.SetResourceSet(value.Value); }

                /// <summary>
                /// A missing value is accepted. Otherwise the set must be in the proposal table and
                /// must not match any ancestor's set. Example: under root X with child Y, giving
                /// Y's child X throws the self-reference error.
                /// </summary>
                protected override void EnsureValidValue(ResourceSetAssignment component, BOPropertyValue<ResourceSet> value)
                {
                    if (value.IsMissing) return;

                    base.EnsureValidValue(component, value);

                    if (component.GetTableElement(value.Value) == null)
                        throw new BOPropertyException(component, this, BOPropertyExceptionMessage.ResourceSet_NotInProposalTable);

                    for (ResourceSetAssignment item = component.ParentResourceSet; item != null; item = item.ParentResourceSet)
                    {
                        if (item.DataBuffer.ResourceSet == value)
                            throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.SelfReference_ResourceSetElement);
                    }
                }

                public static ResourceSetProperty GetDescriptor() { return sharedDescriptor; }

                private readonly static ResourceSetProperty sharedDescriptor = new ResourceSetProperty();
			}
			#endregion
			#region Nested type: FactorProperty
			/// <summary>
			/// Undefined for roots; writing a factor also drops the stored spread, since a nested
			/// spread is derived from it.
			/// </summary>
			public sealed class FactorProperty : BOResourceSetFactorPropertyDescriptor<ResourceSetAssignment>
			{
                private FactorProperty() : base(null) { }
                protected override BOPropertyValue<Double> CoreGetValue(ResourceSetAssignment component)
                { return BOPropertyValue.ToPropertyValue(component.dataBuffer.Factor); }
                protected override void CoreSetValue(ResourceSetAssignment component, BOPropertyValue<Double> value)
                {
                    component.dataBuffer.Factor = value.Value;
                    component.InvalidateSpread();
                }


                protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic(true);
                }
                protected override Boolean CoreIsUndefined(ResourceSetAssignment component)
				{ return component.IsRoot; }

                public static FactorProperty GetDescriptor() { return sharedDescriptor; }

                private readonly static FactorProperty sharedDescriptor = new FactorProperty();
			}
			#endregion
		}
		#endregion

		#region Nested type: SpreadInfoImp
		/// <summary>
		/// Spread wrapper over the owner: its edit context lives in the owner's edit context, and
		/// Original is the owner's stored spread. Precision comes from the proposal's resource
		/// decimals. Only nested assignments are calculable.
		/// </summary>
		internal class SpreadInfoImp : SpreadInfo
		{
			internal SpreadInfoImp(ResourceSetAssignment owner)
				: base(owner) {}
			#region Base Class Overrides
			public new ResourceSetAssignment Owner
			{
				get { return (ResourceSetAssignment)owner; }
			}

			internal override SpreadEditContext EditContext
			{
				get { return Owner.EditContext.SpreadEditContext; }
				set { Owner.EditContext.SpreadEditContext = value; }
			}
			internal override SpreadBuffer Original
			{
				get { return Owner.dataBuffer.Spread; }
			}

			protected override Int32 GetDefaultPrecision()
			{
				return owner.ParentProposal.ResourceDecimals;
			}

			protected override Boolean IsCalculable()
			{
				return !Owner.IsRoot;
			}

			protected override void CalculateCore()
			{
				var owner = Owner;
				// Builds the spread from the parent's spread and this assignment's factor; Factor
				// must have a value here, since reading Value of a null Nullable throws.
				owner.dataBuffer.Spread = CreateUnitsBuffer(owner.ParentResourceSet.Spread, new FactorsCache(owner.DataBuffer.Factor.Value));
			}
			protected override void InvalidateCalculation()
			{
				Owner.InvalidateSpread();
			}
			/// <summary>
			/// Undo copies the spread captured at BeginEdit back into the working buffer.
			/// </summary>
			protected override void UndoCore()
			{
				var owner = Owner;
				Copy(owner.editContext.OriginalDataBuffer.Spread, owner.dataBuffer.Spread);
			}
			#endregion
		}
		#endregion
    }
}
