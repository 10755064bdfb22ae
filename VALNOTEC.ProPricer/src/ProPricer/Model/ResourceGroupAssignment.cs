/*
 * Models a resource group assigned to a task. It keeps a name, a base filter period and an
 * optional task selection in a data buffer. It owns a collection of derivative resources and two
 * collections of resource assignments, which are created in OnPreInitialize and later detached and
 * disposed. UpdateMasterContent and PushMasterContent move master fields between the buffer and a
 * ResourceGroupAssignmentData record, and the nested property descriptors are how the public
 * properties read and write that buffer. Copying goes through the explicit ICopyProcessor CopyTo,
 * which handles a copy within the same context differently from one across contexts. Names stay
 * unique within the parent collection through a name index, a unique name rule and suffixed name
 * generation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using BMObject = VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceGroupAssignmentDefinition<VALNOTEC.ProPricer.Model.Task, VALNOTEC.ProPricer.Model.ResourceGroupAssignmentCollection, VALNOTEC.ProPricer.Model.ResourceGroupAssignment, VALNOTEC.ProPricer.Data.Core.DTO.ResourceGroupAssignmentData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceGroupAssignmentDataBuffer, VALNOTEC.ProPricer.Model.Core.EditContexts.ResourceGroupAssignmentDefinitionEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceGroupAssignmentDataBuffer>, VALNOTEC.ProPricer.Model.ResourceGroupAssignmentDerivativeResourceCollection, VALNOTEC.ProPricer.Model.ResourceGroupAssignmentDerivativeResource>.BMObject;

namespace VALNOTEC.ProPricer.Model
{
    [BODescriptorType(typeof(Descriptor))]
    public sealed partial class ResourceGroupAssignment : Core.EntityModels.ResourceGroupAssignmentDefinition<Task, ResourceGroupAssignmentCollection, ResourceGroupAssignment, ResourceGroupAssignmentData, ResourceGroupAssignmentDataBuffer, ResourceGroupAssignmentDefinitionEditContext<ResourceGroupAssignmentDataBuffer>, ResourceGroupAssignmentDerivativeResourceCollection, ResourceGroupAssignmentDerivativeResource>.BMObject, IResourceGroupAssignment, ITaskInfoProvider, IResourceAssignmentSource, IFlexShiftTarget, ICopyable<ResourceGroupAssignment>, ICopyProcessor<ResourceGroupAssignment, CopyOptions>
    {
        /// <summary>
        /// Owns the base resource assignments. It is created in OnPreInitialize, detached in
        /// OnDetached, disposed in DisposeChildContent and refreshed by UpdateResourceAssignments.
        /// </summary>
        internal ResourceGroupBaseResourceAssignmentCollection baseResourceAssignments;
        /// <summary>
        /// Owns the derivative resource assignments and follows the same lifecycle as the base
        /// collection. UpdateResourceAssignments refreshes it after the base collection, using the
        /// given update mode.
        /// </summary>
        internal ResourceGroupDerivativeResourceAssignmentCollection derivativeResourceAssignments;

        /// <summary>
        /// Handle for this item's entry in a string-keyed index of resource group assignments.
        /// </summary>
        internal BOKeyIndex<string, ResourceGroupAssignment>.Handle nameIndexHandle;

        /// <summary>
        /// Instances cannot be built with new from outside this class.
        /// </summary>
        private ResourceGroupAssignment() { }

        /// <summary>
        /// Runs the base index refresh and then refreshes this item's entry in the parent
        /// collection's name index. Name lookups in GenerateName and ValidateUniqueKeyRule then see
        /// the current buffered name.
        /// </summary>
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();
            ParentCollection.nameIndex.Update(this);
        }

        /// <summary>
        /// Prepares the buffer and the child collections before anything reads them. Each
        /// collection is constructed with this object as its owner.
        /// </summary>
        protected override void OnPreInitialize()
        {
            base.OnPreInitialize();

            // The base filter period starts empty, on the proposal's internal timescale.
            dataBuffer.BaseFilterPeriod = new TimePeriod(TimescaleInternal);

            // The derivative resource field is passed by ref, so the Initialize call is the one
            // that assigns it.
            ResourceGroupAssignmentDerivativeResourceCollection.Initialize(ref derivativeResources, this);
            baseResourceAssignments = new ResourceGroupBaseResourceAssignmentCollection(this);
            derivativeResourceAssignments = new ResourceGroupDerivativeResourceAssignmentCollection(this);
        }

        /// <summary>
        /// Both assignment collections are detached before the base class detaches this object.
        /// </summary>
        internal override void OnDetached()
        {
            baseResourceAssignments.Detach();
            derivativeResourceAssignments.Detach();
            base.OnDetached();
        }

        /// <summary>
        /// Base child content is disposed first, then the two assignment collections that this
        /// class creates in OnPreInitialize.
        /// </summary>
        protected override void DisposeChildContent()
        {
            base.DisposeChildContent();

            CoreComponent.Dispose(baseResourceAssignments);
            CoreComponent.Dispose(derivativeResourceAssignments);
        }

        internal override void OnReferencedObjectChanged(BusinessObject sender)
        {
            // Changes raised while the base filter task selection is being edited are ignored; its
            // change is handled once editing ends.
            if ((sender == dataBuffer.BaseFilterTaskSelection) && sender.IsEditing())
                return;

            // All other changes, and selection changes once editing has ended, go through the base
            // handling.
            base.OnReferencedObjectChanged(sender);
        }

        /// <summary>
        /// Refreshes both assignment collections, base before derivative. For example, with
        /// SecondPass only the derivative collection is updated, while any other mode updates the
        /// base collection first and then the derivative one with that same mode.
        /// </summary>
        internal void UpdateResourceAssignments(DerivativeUpdateMode updateMode)
        {
            // No refresh happens while this object is being edited.
            if (IsEditing())
                return;

            // The Refreshing flag is always cleared in finally, even when an update throws.
            SetStateFlags(StateFlags.Refreshing);
            try
            {
                // The second pass refreshes only derivative assignments, since base assignments
                // were already updated in the first pass.
                if (updateMode != DerivativeUpdateMode.SecondPass)
                    baseResourceAssignments.Update();

                derivativeResourceAssignments.Update(updateMode);
            }
            finally
            {
                SetStateFlags(StateFlags.Refreshing, false);
            }
        }

        /// <summary>
        /// Loads the master fields from a stored record into the buffer after the base fields are
        /// loaded.
        /// </summary>
        protected override void UpdateMasterContent(ResourceGroupAssignmentData source)
        {
            base.UpdateMasterContent(source);

            dataBuffer.Name = source.Name;
            // The stored period is read on the internal timescale, the same one OnPreInitialize
            // uses to create the empty period.
            dataBuffer.BaseFilterPeriod = source.BaseFilterPeriod.GetContent(TimescaleInternal);
            // A null id leaves the buffer with no selection. Any other id is resolved to a
            // TaskSelection through the proposal's entity manager.
            dataBuffer.BaseFilterTaskSelection = source.BaseFilterTaskSelectionId != null ? ProposalEntityManager.TaskSelection.Resolve(source.BaseFilterTaskSelectionId.Value) : null;
        }

        /// <summary>
        /// The reverse of UpdateMasterContent: writes the base fields, then the buffered name,
        /// period and selection id, into the record.
        /// </summary>
        protected override void PushMasterContent(ResourceGroupAssignmentData target)
        {
            base.PushMasterContent(target);

            target.Name = dataBuffer.Name;
            target.BaseFilterPeriod.SetContent(dataBuffer.BaseFilterPeriod);

            // When there is no task selection the target id is left untouched, not set to null.
            if (dataBuffer.BaseFilterTaskSelection != null)
                target.BaseFilterTaskSelectionId = dataBuffer.BaseFilterTaskSelection.Id;
        }

        /// <summary>
        /// Derivative resources are loaded separately from the master fields, straight from the
        /// record into the derivative resource collection.
        /// </summary>
        protected override void UpdateDerivativeResourceContent(ResourceGroupAssignmentData source)
        {
            derivativeResources.UpdateContent(source.DerivativeResources);
        }

        /// <summary>
        /// Replaces the record's derivative resource list with the collection's current content.
        /// </summary>
        protected override void PushDerivativeResourceContent(ResourceGroupAssignmentData target)
        {
            target.DerivativeResources = derivativeResources.GetContent();
        }

        /// <summary>
        /// Two buffers count as equal only when the base fields, the name, the base filter period
        /// and the task selection all match.
        /// </summary>
        protected override bool MasterDataEquals(ResourceGroupAssignmentDataBuffer x, ResourceGroupAssignmentDataBuffer y)
        {
            return base.MasterDataEquals(x, y)
                && (x.Name == y.Name)
                && (x.BaseFilterPeriod == y.BaseFilterPeriod)
                && (x.BaseFilterTaskSelection == y.BaseFilterTaskSelection);
        }

        protected override void SetResourceGroupCore(ResourceGroup value)
        {
            base.SetResourceGroupCore(value);

            // A name is generated only when none exists yet, so an explicit or loaded name is kept
            // when the resource group changes.
            if (dataBuffer.Name == null)
            {
                // For example, with a group named X and siblings already named X and X1, the loop
                // tries X, then X1, and settles on X2.
                dataBuffer.Name = GenerateName(value.Name);
                // The name was changed without going through the property setter, so its
                // validation state is marked stale here.
                ValidationManager.Invalidate(PropertyIds.Name);
            }
        }

        protected override string GetNameCore()
        {
            return dataBuffer.Name;
        }

        /// <summary>
        /// The title is the buffered name, falling back to the base name while no name has been
        /// set.
        /// </summary>
        protected override string GetComponentTitle()
        {
            return GetNameCore() ?? base.GetNameCore();
        }

        /// <summary>
        /// Returns the single static array built in the nested Rules class, shared by every
        /// instance.
        /// </summary>
        protected override BOValidationRule[] GetValidationRules()
        {
            return Rules.GetRules();
        }

        /// <summary>
        /// Backs the unique name rule. The rule fails when any item other than this one in the
        /// parent collection holds the same buffered name.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            // Indexes are brought up to date first so that the lookup also sees pending edits on
            // sibling items.
            EditManager.UpdateIndexes(parentCollection);

            var existing = parentCollection.nameIndex.FindAll(dataBuffer.Name);
            // Duplicates are allowed only with itself; any other item with the same name fails the
            // rule.
            foreach (var item in existing)
            {
                if (item != this)
                {
                    // The rule fills the error info, and the method returns false at the first
                    // conflicting item without checking the rest.
                    sender.SetErrorInfo(this, ref errorInfo);
                    return false;
                }
            }

            return true;
        }

        #region Public Properties
        /// <summary>
        /// Hides the base Name, and routes reads and writes through the shared NameProperty
        /// descriptor, which works on the buffered name.
        /// </summary>
        public new string Name
        {
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Every constraining period below is taken from the parent task, and the timescales from
        /// the parent proposal.
        /// </summary>
        public IPeriodProvider ConstrainingPeriodSource
        {
            get { return Parent; }
        }

        public TimePeriod ConstrainingPeriod
        {
            get { return Parent.Period; }
        }

        public TimePeriod TimescaledConstrainingPeriod
        {
            get { return Parent.TimescaledPeriod; }
        }

        /// <summary>
        /// Public timescale of the parent proposal. TimescaleInternal below is the one the base
        /// filter period is stored on.
        /// </summary>
        public TimeUnit Timescale
        {
            get { return ParentProposal.Timescale; }
        }

        internal TimeUnit TimescaleInternal
        {
            get { return ParentProposal.TimescaleInternal; }
        }

        /// <summary>
        /// Nullable start of the base filter period, read and written through its descriptor.
        /// Setting it can also change the end, as described in BaseFilterStartDateProperty.
        /// </summary>
        public TimeFrame? BaseFilterStartDate
        {
            get { return Properties.BaseFilterStartDateProperty.GetDescriptor().GetNullableValue(this); }
            set { Properties.BaseFilterStartDateProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        /// <summary>
        /// Nullable end of the base filter period. Setting it can also change the start, as
        /// described in BaseFilterEndDateProperty.
        /// </summary>
        public TimeFrame? BaseFilterEndDate
        {
            get { return Properties.BaseFilterEndDateProperty.GetDescriptor().GetNullableValue(this); }
            set { Properties.BaseFilterEndDateProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        /// <summary>
        /// Reads the buffered period inside an accessible scope, unlike BaseFilterPeriodInternal,
        /// which does no such check.
        /// </summary>
        public TimePeriod BaseFilterPeriod
        {
            get
            {
                using (OpenAccessibleScope())
                    return BaseFilterPeriodInternal;
            }
        }

        /// <summary>
        /// Returns a reference into the buffer, so the date descriptors change the stored period in
        /// place.
        /// </summary>
        internal ref TimePeriod BaseFilterPeriodInternal
        {
            get { return ref dataBuffer.BaseFilterPeriod; }
        }

        /// <summary>
        /// Gives the base class the scope-checked public period.
        /// </summary>
        protected override TimePeriod GetBaseFilterPeriod()
        {
            return BaseFilterPeriod;
        }

        /// <summary>
        /// The parent task's internal timescaled period. The date setters use it to fill in a
        /// missing start or end.
        /// </summary>
        internal TimePeriod BaseFilterConstrainingPeriod
        {
            get { return Parent.TimescaledPeriodInternal; }
        }

        /// <summary>
        /// Computed by GetBasePeriod inside an accessible scope.
        /// </summary>
        public TimePeriod BasePeriod
        {
            get
            {
                using (OpenAccessibleScope())
                    return this.GetBasePeriod();
            }
        }

        /// <summary>
        /// Task selection for the base filter. Its descriptor marks it undefined unless the parent
        /// is a summary task.
        /// </summary>
        public TaskSelection BaseFilterTaskSelection
        {
            get { return Properties.BaseFilterTaskSelectionProperty.GetDescriptor().GetValue(this); }
            set { Properties.BaseFilterTaskSelectionProperty.GetDescriptor().SetValue(this, value); }
        }
        #endregion

        #region ICopyable<ResourceGroupAssignment>

        /// <summary>
        /// Copies onto the target with the default copy options.
        /// </summary>
        public void CopyTo(ResourceGroupAssignment target)
        {
            this.DoCopyTo(target, CopyOptions.Default);
        }


        /// <summary>
        /// Copies onto the target with caller-chosen options; both public overloads go through
        /// DoCopyTo.
        /// </summary>
        public void CopyTo(ResourceGroupAssignment target, CopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Exports this object's content, rewrites it for the target and imports it, then checks or
        /// rebuilds what needs per-item handling. In the same context only the derivative resource
        /// ids change, and spreads are checked against the host period. Across contexts, the
        /// resource group, the task selection and each derivative resource are validated before
        /// import. Field values, factors and base filter items are then recreated item by item on
        /// the imported target.
        /// </summary>
        void ICopyProcessor<ResourceGroupAssignment, CopyOptions>.CopyTo(ResourceGroupAssignment target, CopyOptions options)
        {
            // With content copying turned off this does nothing.
            if (!options.Content)
                return;

            // The copy operation taken from the target's edit context supplies the target
            // proposal, value conversion, currency checks and exception reporting.
            var copyOperation = target.editContext.GetService<TaskCopyOperation>();

            // Tells whether the source and target share a context, which decides every branch
            // below.
            var sameContext = CopyUtils.EnsureCorrectContext(copyOperation, this, target);

            // A working export that is rewritten in place before it is imported into the target.
            var content = ExportContent();

            // Stays null in the same-context case and is read only in the cross-context branch.
            MapBuffer<EntityId, EntityId> factorMap = null;

            if (!sameContext)
            {
                // Across contexts the resource group must appear in the target's assignment table,
                // otherwise the copy cannot proceed.
                CerTableElement targetAssignmentTable = target.dataBuffer.GetTableElement(this.ResourceGroup);
                if (targetAssignmentTable == null)
                {
                    throw new BOPropertyException(target, Properties.ResourceGroupProperty.GetDescriptor(), BOPropertyExceptionMessage.ResGroup_NotInProposalCerTable);        
                }


                // The task selection is matched by name in the target proposal, because ids from
                // the source proposal mean nothing there; a missing name aborts the copy.
                if (content.BaseFilterTaskSelectionId != null)
                {
                    var targetSelection =
                        copyOperation.TargetProposal.TaskSelections.Find(this.BaseFilterTaskSelection.Name);
                    if (targetSelection == null)
                        throw new BOException(target, string.Format(BOExceptionMessage.TaskSelection_DoenstExistInProposal, this.BaseFilterTaskSelection.Name));
                    content.BaseFilterTaskSelectionId = targetSelection.Id;
                }

                // A non-null source factor is set on the target through its property, not carried
                // in the imported content.
                if (this.dataBuffer.Factor != null)
                    target.Factor = this.dataBuffer.Factor;

                // Probes each source derivative resource against the target proposal using a
                // throwaway item: resource, rate band, burden pool and currency are checked, then
                // the item is always cancelled so nothing is kept.
                foreach (var sourceItem in this.derivativeResources.items)
                {
                    // The probe item comes from the target's own collection, so each setter checks
                    // its value against the target proposal.
                    var targetItem = target.derivativeResources.AddNew();

                    try
                    {
                        targetItem.Resource = sourceItem.DataBuffer.Resource;

                        if (sourceItem.DataBuffer.RateBand != null)
                            targetItem.RateBand = sourceItem.DataBuffer.RateBand;

                        // The rate type is only known after the resource and rate band are set on
                        // the probe item, so the comparison must follow those assignments.
                        if (targetItem.RateType != sourceItem.RateType)
                            throw new BOException(target, BOExceptionMessage.CannotCopyResourceInfo_IncompatibleRateType);

                        if (sourceItem.DataBuffer.BurdenPool != null)
                            targetItem.BurdenPool = sourceItem.DataBuffer.BurdenPool;

                        // Only cost-rated items have their currency checked against the target.
                        if (sourceItem.RateType == RateType.Cost)
                            copyOperation.EnsureValidTargetCurrency(targetItem, sourceItem.DataBuffer.Currency);
                    }
                    catch (Exception exception)
                    {
                        // The exception is reported to the copy operation and then rethrown, so
                        // any failing probe aborts the whole copy before import.
                        copyOperation.OnException(exception, sourceItem);
                        throw;
                    }
                    finally
                    {
                        targetItem.CancelEdit();
                    }
                }

                // When copying across contexts, field values, field rules and factor references
                // belong to the source proposal, so they are cleared and each element gets a fresh
                // id; the old-to-new map lets later steps find each target item.
                factorMap = new MapBuffer<EntityId, EntityId>(content.DerivativeResources.Count);
                for (int i = 0; i < content.DerivativeResources.Count; i++)
                {
                    var element = content.DerivativeResources[i];
                    element.ResourceAssignmentInfo.Identity.Fields.Data.Items.Clear();
                    element.ResourceAssignmentFieldRules.Items.Clear();
                    element.FactorId = null;
                    var replacement = EntityId.NewId();
                    // For example, a source element with id A gets the new id B, and factorMap
                    // records A to B so the per-item loop below can find the imported target item.
                    factorMap.Add(element.Id, replacement);
                    element.Id = replacement;
                    // The modified element is stored back at its index so the change reaches the
                    // content list that will be imported.
                    content.DerivativeResources.Items[i] = element;
                }
                
                // Base filter items are cleared here and rebuilt one by one further down, once the
                // target holds the imported content.
                content.BaseFilterItems.Items.Clear();

            }
            else
            {
                // In the same context the content is reused as is, and only new ids are needed to
                // keep the copies distinct from the source items.
                foreach (var element in content.DerivativeResources)
                    element.Id = EntityId.NewId();
            }

            // After import the target holds derivative resources carrying the new ids, plus the
            // rewritten master fields.
            target.ImportContent(content);

            // Normal tasks constrain spreads to their own period; other task types use the whole
            // proposal period.
            TimePeriod hostProposalPeriod = target.Parent.Type == TaskType.Regular ? target.Parent.Period : target.ParentProposal.Period;

            // In the same context the source's own items are checked, since the imported content
            // carries the same spreads.
            if (sameContext)
            {
                foreach (var item in DerivativeResources.items)
                {
                    var assignment = item.DataBuffer.Spread;
                    // Discrete spread methods are exempt from the period check; any other spread
                    // must lie entirely within the host period or the copy fails.
                    if (!assignment.Method.IsDiscrete() && !hostProposalPeriod.Includes(assignment.Period))
                        throw new BOException(target, BOExceptionMessage.CannotCopy_PeriodOutsideTargetTask);
                }
            }
            else
            {
                // Processing order is every source item that has at least one field value,
                // followed by the deferred items in their original order. For example, with items
                // P, Q and R where only Q has a value: P is deferred, Q is processed and R is
                // deferred, raising the bound to 5. Indexes 3 and 4 then handle P and R, so the
                // order is Q, P, R.
                var sourceItems = this.DerivativeResources.items;
                var otherItems = new DequeBuffer<ResourceGroupAssignmentDerivativeResource>(0);
                // The loop bound grows as otherItems fills, so items whose resource assignment
                // fields are all null are deferred and processed after every item that has a field
                // value.
                for (int i = 0; i < sourceItems.Count + otherItems.Count; i++)
                {
                    ResourceGroupAssignmentDerivativeResource item;
                    if (i < sourceItems.Count)
                    {
                        item = sourceItems[i];
                        // An item with no field values set is queued for the second pass instead
                        // of being copied now.
                        if (!item.ResourceAssignmentFields.Any(x => x.Value != null))
                        {
                            otherItems.Add(item);
                            continue;
                        }
                    }
                    else
                    {
                        // Deferred items are read back in the order they were queued.
                        item = otherItems[i - sourceItems.Count];
                    }
                    
                    // Looks up the target item by the new id assigned when the content was
                    // rewritten for a different context; factorMap holds an entry for every source
                    // derivative resource, so this lookup expects one.
                    var newId = factorMap[item.Id];
                    // The lookup uses the replacement id, because the imported elements carry only
                    // the new ids.
                    ResourceGroupAssignmentDerivativeResource targetItem = target.DerivativeResources.Find(newId);

                    // Edits on the target item are grouped so that a failure can cancel them
                    // together.
                    targetItem.BeginEdit();
                    try
                    {
                        var assignment = item.DataBuffer.Spread;
                        // The same host period check as the same-context branch, but reported
                        // against the target item and handled per item by the catch below.
                        if (!assignment.Method.IsDiscrete() && !hostProposalPeriod.Includes(assignment.Period))
                            throw new BOException(targetItem, BOExceptionMessage.CannotCopy_PeriodOutsideTargetTask);
                        
                        foreach (var field in item.ResourceAssignmentFields)
                        {
                            var sourceRule = field.Value;
                            ResourceFieldValueRule targetRule;

                            // A rule without a value is copied by its rule alone; a rule with a
                            // value has that value converted against the matching field definition
                            // in the target proposal.
                            if (sourceRule.Value == null)
                            {
                                targetRule = new ResourceFieldValueRule(sourceRule.Rule);
                            }
                            else
                            {
                                // The field definition is found in the target proposal by the
                                // source field's name.
                                var targetFieldDefinition = target.ParentProposal.ResourceFieldDefinitions.Find(field.Key.Name).Value();
                               
                                // The lambda maps a field index to the derivative resource's field
                                // descriptor for the conversion to use.
                                targetRule = new ResourceFieldValueRule(copyOperation.Convert(sourceRule.Value, targetItem, targetFieldDefinition, index => ResourceGroupAssignmentDerivativeResourceDefinition.Properties.ResourceAssignmentFieldProperty.GetDescriptor(index)));
                            }

                            ((IResourceFieldValueSet<ResourceFieldValueRule>)targetItem.ResourceAssignmentFields)[field.Key.Name] = targetRule;
                        }
                        
                        // A non-null source factor is set on the target item, since factor ids
                        // were cleared from the imported content.
                        if (item.DataBuffer.Factor != null)
                            targetItem.Factor = item.DataBuffer.Factor;

                        targetItem.EndEdit();
                    }
                    catch (Exception exception)
                    {
                        // Unlike the probe loop and the base filter loop, a failure here is only
                        // reported to the copy operation and not rethrown, so the remaining items
                        // are still copied.
                        targetItem.CancelEdit();
                        copyOperation.OnException(exception, item);
                    }
                }


                // Base filter items were removed from the imported content, so each source item is
                // recreated on the target through its properties.
                foreach (var sourceItem in this.BaseFilterItems.items)
                {
                    var targetItem = target.BaseFilterItems.AddNew();
                    try
                    {
                        targetItem.Action = sourceItem.Action;
                        // The category is assigned first and then picks the single reference to
                        // copy. Any other category copies only the action and the field values.
                        switch (targetItem.Category = sourceItem.Category)
                        {
                            case ResourceGroupBaseFilterItemType.Resource:
                                targetItem.Resource = sourceItem.Resource;
                                break;
                            case ResourceGroupBaseFilterItemType.ResourceClass:
                                targetItem.ResourceClass = sourceItem.ResourceClass;
                                break;
                            case ResourceGroupBaseFilterItemType.ResourceType:
                                targetItem.ResourceType = sourceItem.ResourceType;
                                break;
                        }

                        // Resource field entries are copied as they are, under the same keys as in
                        // the source.
                        foreach (var field in sourceItem.ResourceFields)
                            targetItem.ResourceFields[field.Key] = field.Value;

                        foreach (var field in sourceItem.ResourceAssignmentFields)
                        {
                            var sourceFilter = field.Value;
                            var targetFilter = sourceFilter;
                            // Only value filters need converting to the target field definition;
                            // other filters are copied unchanged.
                            if (sourceFilter.IsValue)
                            {
                                var targetFieldDefinition = target.ParentProposal.ResourceFieldDefinitions.Find(field.Key.Name).Value();
                                targetFilter = ResourceFieldValueFilter.FromValue(copyOperation.Convert(sourceFilter.Value, targetItem, targetFieldDefinition, index => ResourceGroupAssignmentBaseFilterItem.Properties.ResourceAssignmentFieldProperty.GetDescriptor(index)));
                            }
                            
                            // Assignment field filters are keyed on the target by field name.
                            targetItem.ResourceAssignmentFields[field.Key.Name] = targetFilter;
                        }

                        targetItem.EndEdit();
                    }
                    catch
                    {
                        // Any failure cancels the new item and is rethrown, which stops the copy
                        // of the remaining base filter items.
                        targetItem.CancelEdit();
                        throw;
                    }
                }
            }
        }

        #endregion

        #region Methods

        #region Properties
        /// <summary>
        /// Hides the base property. The getter checks accessibility inside a synchronization scope
        /// before returning the field.
        /// </summary>
        public new ResourceGroupBaseResourceAssignmentCollection BaseResourceAssignments
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return baseResourceAssignments;
                }
            }
        }

        /// <summary>
        /// Hides the base property and guards access the same way as BaseResourceAssignments.
        /// </summary>
        public new ResourceGroupDerivativeResourceAssignmentCollection DerivativeResourceAssignments
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                using (this.OpenSynchronizationScope())
                {
                    EnsureIsAccessible();
                    return derivativeResourceAssignments;
                }
            }
        }
        #endregion

        #region IFlexShiftTarget Interface
        /// <summary>
        /// Shifts the base filter period first, then hands each derivative resource to the
        /// operation.
        /// </summary>
        void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
        {
            AdjustBaseFilterPeriod(operation);
            // The null check covers the case where derivative resources were never initialized.
            if (derivativeResources != null)
            {
                foreach (var item in derivativeResources.items)
                    operation.Process(item);
            }
        }
        #endregion

        #region IResourceGroupAssignment Interface
        /// <summary>
        /// The parent task serves as the task info.
        /// </summary>
        Task ITaskInfoProvider.Task
        {
            get { return Parent; }
        }

        IResourceGroupAssignmentCollection<IResourceGroupAssignment> IResourceGroupAssignment.ParentCollection
        {
            get { return parentCollection; }
        }

        IResourceGroupAssignmentDefinition IResourceGroupAssignment.Source
        {
            get { return this; }
        }
        #endregion

        #region IResourceAssignmentSource Interface
        /// <summary>
        /// Reported as a group source, with the assignment name as its title.
        /// </summary>
        ResourceAssignmentSourceType IResourceAssignmentSource.Type
        {
            get { return ResourceAssignmentSourceType.Group; }
        }

        string IResourceAssignmentSource.Title
        {
            get { return this.Name; }
        }

        #endregion

        #endregion

        #region Helpers
        /// <summary>
        /// Generates a name that is unique against every item in the parent collection, since the
        /// filter accepts all matches.
        /// </summary>
        string GenerateName(string baseName)
        {
            return GenerateName(baseName, item => true);
        }

        /// <summary>
        /// Appends 1, 2, 3 and so on until no match passes the filter. The base is trimmed so the
        /// result stays within 255 characters, e.g. a 255-character base with suffix "1" becomes
        /// its first 254 characters plus "1".
        /// </summary>
        string GenerateName(string baseName, Func<ResourceGroupAssignment, bool> filter)
        {
            // The bare base name is tried first, and a suffix is added only when that name is
            // taken.
            var name = baseName;
            // Indexes must be current before the lookup, or an unsaved sibling name could be
            // reused.
            UpdateIndexes();
            // Each pass looks the candidate up in the index, and the loop ends at the first
            // candidate that has no accepted match.
            for (int number = 1; parentCollection.nameIndex.FindAll(name).Any(filter); number++)
            {
                var suffix = number.ToString();
                // Trimming is cumulative: once the base is shortened, longer suffixes trim the
                // already shortened base. For example, a 255-character base yields 254 characters
                // plus "1", then 253 characters plus "10".
                if ((baseName.Length + suffix.Length) > 255)
                    baseName = baseName.Substring(0, 255 - suffix.Length);

                name = baseName + suffix;
            }
            return name;
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// Maps generic property ids to this class's descriptors. Start and end dates map to the
        /// base filter dates, and the task selection maps to the base filter selection; any other
        /// id goes to the base.
        /// </summary>
        sealed class Descriptor : BMObject.Descriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.Name)
                    return Properties.NameProperty.GetDescriptor();
                if (propertyId == PropertyIds.StartDate)
                    return Properties.BaseFilterStartDateProperty.GetDescriptor();
                if (propertyId == PropertyIds.EndDate)
                    return Properties.BaseFilterEndDateProperty.GetDescriptor();
                if (propertyId == PropertyIds.TaskSelection)
                    return Properties.BaseFilterTaskSelectionProperty.GetDescriptor();
                return base.GetPropertyDescriptor(propertyId);
            }
        }

        /// <summary>
        /// The rule set is built once in a static field and shared by all instances.
        /// </summary>
        public sealed class Rules : BMObject.Rules
        {
            /// <summary>
            /// Combines the definition rules with a period rule over the base filter start and end,
            /// and a unique name rule over the name.
            /// </summary>
            static readonly BOValidationRule[] rules = ArrayHelper.Combine(ResourceGroupAssignmentDefinition.Rules.GetRules(),
                new BOValidationRule[] { new BOPeriodRule(Properties.BaseFilterStartDateProperty.GetDescriptor(), Properties.BaseFilterEndDateProperty.GetDescriptor()),
                new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()) }
                );

            private Rules() { }

            internal static BOValidationRule[] GetRules()
            {
                return rules;
            }
        }

        /// <summary>
        /// Holds the property descriptors, each a single shared instance returned by GetDescriptor.
        /// </summary>
        public new abstract class Properties : BMObject.Properties
        {
            protected Properties() { }

            /// <summary>
            /// Descriptor for the buffered name, used by Name, by the unique name rule and by the
            /// Descriptor mapping.
            /// </summary>
            public sealed class NameProperty : BONamePropertyDescriptor<ResourceGroupAssignment>
            {
                static readonly NameProperty sharedDescriptor = new NameProperty();

                public static NameProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private NameProperty() :
                    base()
                {
                }

                /// <summary>
                /// The name is always required.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
                {
                    return true;
                }

                protected override BOPropertyValue<string> CoreGetValue(ResourceGroupAssignment component)
                {
                    return component.dataBuffer.Name;
                }

                protected override void CoreSetValue(ResourceGroupAssignment component, BOPropertyValue<string> value)
                {
                    component.dataBuffer.Name = value.Value;
                }
            }

            /// <summary>
            /// Base for the two date descriptors. With only a context, the period they report is
            /// the proposal's timescaled period; for a concrete component it is the parent task's
            /// timescaled period.
            /// </summary>
            public abstract class BaseFilterDateProperty : BODatePropertyDescriptor<ResourceGroupAssignment>
            {
                internal BaseFilterDateProperty(BOPropertyId id) :
                    base(id)
                {
                }

                protected sealed override TimePeriod CoreGetPeriod(IComponentContext context)
                {
                    return context.Proposal.TimescaledPeriodInternal;
                }

                protected sealed override TimePeriod CoreGetPeriod(ResourceGroupAssignment component)
                {
                    return component.BaseFilterConstrainingPeriod;
                }
            }

            public sealed class BaseFilterStartDateProperty : BaseFilterDateProperty
            {
                static readonly BaseFilterStartDateProperty sharedDescriptor = new BaseFilterStartDateProperty();

                public static BaseFilterStartDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private BaseFilterStartDateProperty() :
                    base(PropertyIds.StartDate)
                { }

                /// <summary>
                /// Returns the start of the buffered period as a property value.
                /// </summary>
                protected override BOPropertyValue<TimeFrame> CoreGetValue(ResourceGroupAssignment component)
                {
                    return component.BaseFilterPeriodInternal.Start.ToPropertyValue();
                }

                protected override void CoreSetValue(ResourceGroupAssignment component, BOPropertyValue<TimeFrame> value)
                {
                    // Start and end must be set or cleared together: setting only a start fills
                    // the end from the constraining period, and clearing the start also clears the
                    // end.
                    ref var period = ref component.BaseFilterPeriodInternal;
                    period.Start = value.ToNullable();
                    if (period.HasStart != period.HasEnd)
                        period.End = period.HasStart ? component.BaseFilterConstrainingPeriod.End : null;
                }
            }

            public sealed class BaseFilterEndDateProperty : BaseFilterDateProperty
            {
                static readonly BaseFilterEndDateProperty sharedDescriptor = new BaseFilterEndDateProperty();

                public static BaseFilterEndDateProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private BaseFilterEndDateProperty() :
                    base(PropertyIds.EndDate)
                { }

                protected override BOPropertyValue<TimeFrame> CoreGetValue(ResourceGroupAssignment component)
                {
                    // Returns the end of the buffered period as a property value.
                    return component.BaseFilterPeriodInternal.End.ToPropertyValue();
                }

                protected override void CoreSetValue(ResourceGroupAssignment component, BOPropertyValue<TimeFrame> value)
                {
                    // Mirrors the start setter: setting only an end fills the start from the
                    // constraining period, and clearing the end also clears the start.
                    ref var period = ref component.BaseFilterPeriodInternal;
                    period.End = value.ToNullable();
                    if (period.HasStart != period.HasEnd)
                        period.Start = period.HasEnd ? component.BaseFilterConstrainingPeriod.Start : null;
                }
            }

            public sealed class BaseFilterTaskSelectionProperty : BOReferencePropertyDescriptor<ResourceGroupAssignment, TaskSelection>
            {
                static readonly BaseFilterTaskSelectionProperty sharedDescriptor = new BaseFilterTaskSelectionProperty();

                public static BaseFilterTaskSelectionProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private BaseFilterTaskSelectionProperty() :
                    base(PropertyIds.TaskSelection)
                {
                }

                /// <summary>
                /// With only a context, the descriptor reports a dynamic false. For a concrete
                /// component the answer depends on the parent task type.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return BOPropertyAttribute.Dynamic<bool>(false);
                }

                protected override bool CoreIsUndefined(ResourceGroupAssignment component)
                {
                    // The task selection applies only to summary tasks; on any other task type it
                    // is undefined.
                    return component.Parent.Type != TaskType.Summary;
                }

                protected override BOPropertyValue<TaskSelection> CoreGetValue(ResourceGroupAssignment component)
                {
                    return component.dataBuffer.BaseFilterTaskSelection;
                }

                protected override void CoreSetValue(ResourceGroupAssignment component, BOPropertyValue<TaskSelection> value)
                {
                    // Stores the selection straight in the buffer. OnReferencedObjectChanged
                    // ignores changes the selection raises while it is being edited.
                    component.dataBuffer.BaseFilterTaskSelection = value.Value;
                }
            }
        }
        #endregion
    }
}
