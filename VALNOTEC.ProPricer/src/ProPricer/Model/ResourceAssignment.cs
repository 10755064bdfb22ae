/*
 * Gives ResourceAssignment its name handling: names can be auto-numbered or text, and must be
 * unique within the parent collection's name index. It moves Name, Comments and cost actuals
 * between the data buffer and data transfer objects according to data flags, and sets modification
 * flags from comparisons with the original buffer. Copying to another assignment either merges
 * spreads and actuals into an existing target or exports and re-imports the whole content with
 * adjustments. Nested AssignmentInfo and SpreadInfo subclasses tie resource changes, amount
 * actuals and cost actuals into the base spread logic. Cost actuals also count as amount-enforcing
 * periods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Handlers;
using VALNOTEC.ProPricer.Model.Operations;
using BMObject = VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceAssignment<VALNOTEC.ProPricer.Model.Task, VALNOTEC.ProPricer.Model.ResourceAssignmentCollection, VALNOTEC.ProPricer.Model.ResourceAssignment, VALNOTEC.ProPricer.Data.Core.DTO.ResourceAssignmentData, VALNOTEC.ProPricer.Model.Core.DataBuffers.ResourceAssignmentDataBuffer>.BMObject;

namespace VALNOTEC.ProPricer.Model
{
    partial class ResourceAssignment
    {
        internal BOKeyIndex<string, ResourceAssignment>.Handle nameIndexHandle;

        private ResourceAssignment()
        {
            // force factory access
        }

        /// <summary>
        /// The name index is refreshed after the base indexes so that lookups in
        /// ValidateUniqueKeyRule and GenerateName see this item's current name.
        /// </summary>
        internal override void UpdateIndexes()
        {
            base.UpdateIndexes();

            parentCollection.nameIndex.Update(this);
        }

        #region Name constraints

        /// <summary>
        /// Read from the task's parent. It decides whether names are absent, auto-numbered or free
        /// text throughout this class.
        /// </summary>
        internal NameType NameType
        {
            get { return Parent.Parent.ResourceIdTypeInternal; }
        }

        /// <summary>
        /// Returned by ref, so Next, AddPending and RemovePending change the counter stored on the
        /// parent Task rather than a copy.
        /// </summary>
        internal ref AutoNumber NameAutoNumber
        {
            get { return ref Parent.ResourceAutoNumber; }
        }

        /// <summary>
        /// A write lock on the parent's auto-number is requested only when the parent task is
        /// persistent and names are auto-numbered.
        /// </summary>
        private protected override void LockAutoNumbers(ref LockRequest request)
        {
            if (Parent.IsPersistent() && NameType.IsAutoNumber())
                request.Add(LockKey.Create(CoreComponentType.ResourceAssignmentAutoNumber, (Guid) Parent.Id), LockType.Write);
        }

        /// <summary>
        /// Takes the next number from the task's counter. A name from an auto-number provider can
        /// override it, as can the name of an auto-numbered source assignment being copied. If Next
        /// gives 7 but the copied source's name parses to 3, then 3 is registered as pending and
        /// the name is built from 3.
        /// </summary>
        private void InitializeAutoNumbers()
        {
            if (NameType.IsAutoNumber())
            {
                ref AutoNumber nameAutoNumber = ref NameAutoNumber;
                int nameId = nameAutoNumber.Next();

                if (editContext.InitializationState is IResourceAssignmentAutoNumbersProvider numberProvider)
                {
                    Optional<string> name = numberProvider.GetName();
                    if (name.HasValue)
                        nameId = AutoNumber.GetValue(this, Properties.NameProperty.GetDescriptor(), name.Value);
                }
                else if (editContext.InitializationState is ResourceAssignment original && original.NameType.IsAutoNumber())
                    nameId = AutoNumber.GetValue(original.dataBuffer.Name);

                // The chosen number is registered as pending even when it was overridden;
                // ClearAutoNumbers removes the registration, passing the commit flag.
                nameAutoNumber.AddPending(this, nameId);
                dataBuffer.Name = AutoNumber.GetString(nameId);
            }
        }

        private protected override void ClearAutoNumbers(bool commit)
        {
            NameAutoNumber.RemovePending(this, commit);
        }

        /// <summary>
        /// The task's counter is pushed forward only when this name's number exceeds it. With a
        /// counter at 10, a name numbered 12 pushes 12, while a name numbered 8 pushes nothing.
        /// </summary>
        private protected override void SaveAutoNumbers(Transaction transaction)
        {
            if (NameType.IsAutoNumber())
            {
                int value = AutoNumber.GetValue(dataBuffer.Name);
                if (value > NameAutoNumber.Value)
                    transaction.Push(
                        new Modification.AutoNumberUpdate<Task, TaskData, TaskResourceAutoNumberDataMemberInfo>(Parent.Id, value),
                        Parent.ComponentContext);
            }
        }

        #endregion

        public override Task ParentTask { get { return Parent; } }

        private protected override string GetName()
        {
            // A null stored name falls back to the base implementation.
            return dataBuffer.Name ?? base.GetName();
        }

        private protected override IResourceAssignmentSource GetSource()
        {
            return this;
        }

        private protected override void AdjustParentPeriod(TimePeriod period)
        {
            Parent.CombinePeriod(period);
        }

        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();

            InitializeAutoNumbers();
        }

        /// <summary>
        /// Master data copies the name unless names are off, or unless they are auto-numbered and
        /// the object is past initialization, so existing auto-numbers are not overwritten by
        /// imports. Detail1 data rebuilds the cost actuals.
        /// </summary>
        protected override void UpdateContent(ResourceAssignmentData source)
        {
            base.UpdateContent(source);

            if (source.dataFlags[CoreDataFlags.Master])
            {
                NameType nameType = NameType;

                if (!nameType.IsNone()
                    && (!nameType.IsAutoNumber()
                        || StateIs(StateFlags.Initializing)))
                    dataBuffer.Name = source.Name;

                dataBuffer.Comments = source.Comments;
            }

            if (source.dataFlags[CoreDataFlags.Detail1])
            {
                // The buffer is cleared first, so an import replaces the cost actuals instead of
                // merging with them. Each period is converted to the proposal's current timescale.
                dataBuffer.CostActuals.Clear();

                TimeUnit timescale = ParentProposal.TimescaleInternal;
                foreach (CostActual costActualData in source.CostActuals)
                {
                    TimeFrame period = costActualData.Period.ToTimeFrame(timescale);
                    dataBuffer.CostActuals.Add(new CostActualKey(period, costActualData.Position), costActualData.Amount);
                }
            }
        }

        protected override void PushContent(ResourceAssignmentData target)
        {
            base.PushContent(target);

            if (target.dataFlags[CoreDataFlags.Master])
            {
                target.Name = dataBuffer.Name;
                target.Comments = dataBuffer.Comments;
            }

            if (target.dataFlags[CoreDataFlags.Detail1])
            {
                // A new container is built on each push, so the target never shares cost-actual
                // storage with this buffer.
                target.CostActuals = new DataContainer<CostActual>(0);

                foreach (KeyValuePair<CostActualKey, double> value in dataBuffer.CostActuals)
                    target.CostActuals.Add(new CostActual(value.Key.Period, value.Key.Position, value.Value));
            }
        }

        private protected override bool MasterDataEquals(ResourceAssignmentDataBuffer x, ResourceAssignmentDataBuffer y)
        {
            return base.MasterDataEquals(x, y)
                && x.Name == y.Name
                && x.Comments == y.Comments;
        }

        private protected override bool DistributionDataEquals(ResourceAssignmentDataBuffer x, ResourceAssignmentDataBuffer y)
        {
            return base.DistributionDataEquals(x, y)
                && x.AmountActuals.Equals(y.AmountActuals);
        }

        protected override void UpdateModificationFlags()
        {
            base.UpdateModificationFlags();

            // Detail1 is flagged as modified whenever the cost actuals differ from the original
            // buffer's.
            editContext.SetModificationFlags(CoreDataFlags.Detail1, !dataBuffer.CostActuals.Equals(editContext.OriginalDataBuffer.CostActuals));
        }

        protected override BOValidationRule[] GetValidationRulesCore()
        {
            // The name rules come before the inherited rules in the resulting array.
            return new BOValidationRule[]
            {
                new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
                new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
            }
            .Concat(base.GetValidationRulesCore())
            .ToArray();
        }

        /// <summary>
        /// For the info's own unique-key rule, having a name is enough to pass; otherwise the base
        /// check decides. For any other unique rule, a nameless type passes, and a named one fails
        /// if another item in the collection shares the name.
        /// </summary>
        internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
        {
            bool hasName = !NameType.IsNone();

            if (sender is ResourceAssignmentInfo.UniqueKeyRule)
                return hasName || base.ValidateUniqueKeyRule(sender, ref errorInfo);

            if (!hasName)
                return true;

            // Indexes are refreshed before the lookup so names changed in pending edits are found.
            EditManager.UpdateIndexes(parentCollection);
            foreach (var item in parentCollection.nameIndex.FindAll(dataBuffer.Name))
                if (item != this)
                {
                    sender.SetErrorInfo(this, ref errorInfo);
                    return false;
                }

            return true;
        }

        #region Bindable properties

        public string Name
        {
            get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
            set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
        }

        public string Comments
        {
            get { return Properties.CommentsProperty.GetDescriptor().GetValue(this); }
            set { Properties.CommentsProperty.GetDescriptor().SetValue(this, value); }
        }

        #endregion

        public void CopyTo(ResourceAssignment target)
        {
            this.DoCopyTo(target, ResourceAssignmentCopyOptions.Default);
        }

        public void CopyTo(ResourceAssignment target, ResourceAssignmentCopyOptions options)
        {
            this.DoCopyTo(target, options);
        }

        /// <summary>
        /// Runs only when options request content. Appending into an existing target merges spread
        /// amounts and actuals, then returns early. Every other case exports this assignment's
        /// content, adjusts it for name, context, period and subtractive merge, and imports it into
        /// the target.
        /// </summary>
        void ICopyProcessor<ResourceAssignment, ResourceAssignmentCopyOptions>.CopyTo(ResourceAssignment target, ResourceAssignmentCopyOptions options)
        {
            if (!options.Content)
                return;

            TaskCopyOperation operation = target.editContext.GetService<TaskCopyOperation>();
            bool sameContext = CopyUtils.EnsureCorrectContext(operation, this, target);

            ResourceAssignmentData source;
            if (!target.IsNew() && (operation.AppendElements() || options.AddToSpread))
            {
                operation.EnsureCompatibleAmounts(Info, target.Info);

                // Ensure spread consistency
                BMObject.SpreadInfo targetSpread = target.Spread;
                // The source spread is chosen to match the target's amount type: the units spread
                // for Units, otherwise the equivalent heads spread.
                BMObject.SpreadInfo spreadFromSpread = targetSpread.AmountType == Data.ResourceAmountType.Units ? UnitsSpread : EquivalentHeadsSpread;

                if (!operation.KeepActuals())
                {
                    // When actuals are not kept, the target's actual flags and cost actuals are
                    // cleared before the scaled source spread is added.
                    targetSpread.ClearActuals();
                    target.dataBuffer.CostActuals.Clear();
                    targetSpread.Add(spreadFromSpread, operation.SpreadFactor);
                }
                else // keep actuals
                {
                    CheckBurdenCostActuals(target, operation);

                    // The target's actual period values are captured before the add so they can be
                    // written back, leaving existing actuals untouched by the merge. A missing
                    // value becomes 0.
                    var oldActuals = new VALNOTEC.Core.Collections.DequeBuffer<KeyValuePair<TimeFrame, double>>();
                    foreach (var item in target.dataBuffer.AmountActuals)
                        oldActuals.Add(KeyValuePair.Create(item, targetSpread[item] ?? default));

                    targetSpread.Add(spreadFromSpread, operation.SpreadFactor);

                    var newSpread = targetSpread.Buffer;

                    foreach (var item in oldActuals)
                        newSpread.periods[item.Key] = item.Value;

                    // Source actual periods that Put newly adds to the target take the source
                    // value times SpreadFactor. For example, 10 with a factor of 0.5 gives 5.
                    foreach (var item in dataBuffer.AmountActuals)
                        if (target.dataBuffer.AmountActuals.Put(item))
                        {
                            targetSpread[item] = spreadFromSpread[item] * operation.SpreadFactor;
                        }

                    newSpread.AdjustMasterPeriod(target.ConstrainingPeriod);

                    // Cost actuals are copied, scaled by SpreadFactor, only for keys the target
                    // lacks; the target's existing keys keep their values.
                    foreach (KeyValuePair<CostActualKey, double> item in dataBuffer.CostActuals)
                        if (!target.dataBuffer.CostActuals.Contains(item.Key))
                            target.dataBuffer.CostActuals.SetValue(item.Key, item.Value * operation.SpreadFactor);
                }

                return;
            }

            // export content
            source = ExportContent();

            // A target that uses names but has none takes the source's name, or a name generated
            // from the resource name; otherwise the target's existing name overwrites the exported
            // one.
            if (target.dataBuffer.Name == null && !target.NameType.IsNone())
            {
                // generate name
                if (source.Name == null)
                    source.Name = target.GenerateName(dataBuffer.Info.Resource.Name);

                target.dataBuffer.Name = source.Name;
            }
            else
                source.Name = target.dataBuffer.Name;

            // Across contexts, identity fields, scheduled rate, discount, resource id and labor
            // category id are stripped before import. Resource and proposal fields are mapped
            // again after the import.
            if (!sameContext)
            {
                operation.TrySetInfoProperties(Info, target.Info, true);

                source.Info.Identity.Fields.Data.Items.Clear();
                source.ScheduledRateId = null;
                source.Discount = null;

                source.Info.Identity.ResourceId = null;
                source.Info.Identity.LaborCategoryId = null;

                // An existing target that does not keep actuals loses the incoming actual flags
                // and cost actuals; in every other case the burden cost actuals are checked for
                // compatibility.
                if (!operation.KeepActuals() && !target.IsNew())
                {
                    TaskCopyOperation.ClearActuals(ref source.Spread.Periods.Items);
                    source.CostActuals.Items.Clear();
                }
                else
                    CheckBurdenCostActuals(target, operation);
            }
            else if (!ReferenceEquals(ParentTask, target.ParentTask))
            {
                TimePeriod constrainingPeriod = target.ConstrainingPeriod;
                // Within one context but a different task, spread and cost actuals are fitted to
                // the target's constraining period only when that period does not already cover
                // the source's.
                if (!constrainingPeriod.Includes(ConstrainingPeriod))
                {
                    TimescaleInfo timescaleInfo = target.ParentProposal.TimescaleInfoInternal;

                    TaskCopyOperation.Adjust(ref source.Spread, constrainingPeriod, timescaleInfo);
                    TaskCopyOperation.Adjust(ref source.CostActuals.Items, constrainingPeriod, timescaleInfo);
                }
            }

            // apply operation
            if (operation.SubtractiveMerge())
            {
                // A subtractive merge negates both spread and cost actuals, so the import
                // subtracts them.
                TaskCopyOperation.Negate(ref source.Spread);
                TaskCopyOperation.Negate(ref source.CostActuals.Items);
            }

            target.ImportContent(source);

            if (!sameContext)
            {
                // Resources
                ResourceAssignmentInfo sourceInfo = Info;
                ResourceAssignmentInfo targetInfo = target.Info;

                operation.SetResource(sourceInfo, targetInfo);
                operation.SetProposalFields(sourceInfo, targetInfo);
                operation.SetScheduledRateProperties(this, target);
            }
        }

        /// <summary>
        /// Runs only when the operation asks for the check and the source has cost actuals. Burden
        /// actuals cannot cross to a different algorithm or into a fully burdened rate table. They
        /// are also rejected when the target resource's BTL position is valid (0 or more) and
        /// higher than the source's, and AnyBurdenAboveBTL reports a match for that position.
        /// </summary>
        private void CheckBurdenCostActuals(ResourceAssignment target, TaskCopyOperation operation)
        {
            if (operation.CheckBurdenCostActuals && dataBuffer.CostActuals.Count > 0)
            {
                if (!operation.SameAlgorithm)
                {
                    if (dataBuffer.CostActuals.AnyBurden())
                        throw new BOException(this, BOExceptionMessage.CannotCopyResourceAssignment_IncompatibleAlgorithms);
                }
                else if (operation.TargetRateTable.Type.IsFullyBurdened())
                {
                    if (dataBuffer.CostActuals.AnyBurden())
                        throw new BOException(this, BOExceptionMessage.CannotCopyResourceAssignment_IncompatibleRateTable);
                }
                else
                {
                    int targetBtlPosition = operation.TargetProposal.GetBTLPosition(target.dataBuffer.Info.Resource);
                    if (targetBtlPosition >= 0
                        && targetBtlPosition > operation.SourceProposal.GetBTLPosition(dataBuffer.Info.Resource)
                        && dataBuffer.CostActuals.AnyBurdenAboveBTL(targetBtlPosition))
                        throw new BOException(this, BOExceptionMessage.CannotCopyResourceAssignment_ActualsAboveBTL);
                }
            }
        }

        private protected override BMObject.AssignmentInfo CreateInfo()
        {
            return new AssignmentInfo(this);
        }

        /// <summary>
        /// A name is generated only for a text name type when a resource is set and no name exists.
        /// The Name validation is invalidated so the uniqueness rules run again.
        /// </summary>
        private void OnResourceChanged()
        {
            if (dataBuffer.Info.Resource != null && dataBuffer.Name == null && NameType.IsText())
            {
                dataBuffer.Name = GenerateName(dataBuffer.Info.Resource.Name);
                ValidationManager.Invalidate(PropertyIds.Name);
            }
        }

        /// <summary>
        /// Tries the base name, then the base name with 1, 2 and so on appended, until the name
        /// index has no match: if "Eng" and "Eng1" are taken, the result is "Eng2". The base name
        /// is cut so that base plus suffix stays at or under 255 characters, and the cut persists
        /// for later suffixes.
        /// </summary>
        private string GenerateName(string baseName)
        {
            string name = baseName;

            EditManager.UpdateIndexes(parentCollection);
            for (int i = 1; parentCollection.nameIndex.FindAll(name).Any(); i++)
            {
                string suffix = i.ToString();
                if (baseName.Length + suffix.Length > 255)  // Name db field may have max length of 255
                    baseName = baseName.Substring(0, 255 - suffix.Length);

                name = baseName + suffix;
            }

            return name;
        }

        private protected override BMObject.SpreadInfo CreateSpreadInfo(ResourceAmountType amountType)
        {
            return new SpreadInfo(this, amountType);
        }

        #region ICostActualsContainer members

        /// <summary>
        /// Returned by ref, so container callers change the buffer's own CostActuals in place.
        /// </summary>
        ref CostActualBuffer ICostActualsContainer.CostActuals { get { return ref dataBuffer.CostActuals; } }

        public CostActualCollection CostActuals
        {
            // A new lightweight view is made on each access; it carries only this owner reference.
            get { return new CostActualCollection(this); }
        }

        #endregion

        #region IResourceAssignmentSource members

        ResourceAssignmentSourceType IResourceAssignmentSource.Type
        {
            get { return ResourceAssignmentSourceType.Direct; }
        }

        string IResourceAssignmentSource.Title
        {
            // An assignment without a name has an empty title.
            get { return dataBuffer.Name ?? string.Empty; }
        }

        #endregion

        #region AssignmentInfo

        private sealed class AssignmentInfo : BMObject.AssignmentInfo
        {
            internal AssignmentInfo(ResourceAssignment owner) : base(owner)
            {
            }

            protected override bool IsLaborCategorySupported()
            {
                return DataModel.SupportsRateCard;
            }

            /// <summary>
            /// When the resource changes from one to another and burden actuals are supported, a
            /// higher new BTL position removes cost actuals whose position lies from 0 through that
            /// new BTL position. Going from BTL 1 to 3 removes positions 0 to 3. Negative positions
            /// stay. The loop runs backward so RemoveAt does not shift entries not yet visited, and
            /// the clear handler fires once, before the first removal.
            /// </summary>
            protected override void OnResourceChanging(IBaseResource oldValue, IBaseResource value)
            {
                ResourceAssignmentDataBuffer dataBuffer = Owner.dataBuffer;
                if (oldValue != null && dataBuffer.CostActuals.Count > 0
                    && Owner.CostActuals.SupportsBurden()
                    && GetBTLPosition(value) is var targetBTlPosition && targetBTlPosition > GetBTLPosition(oldValue))
                {
                    int removedCount = 0;
                    for (int i = dataBuffer.CostActuals.Count - 1; i >= 0; i--)
                    {
                        var key = dataBuffer.CostActuals.GetAt(i).Key;
                        if (key.Position >= 0 && key.Position <= targetBTlPosition)
                        {
                            if (removedCount == 0)
                                Owner.EditContext.GetService<IClearBurdenCostActualsHandler>()?.Invoke();

                            dataBuffer.CostActuals.RemoveAt(i);
                            removedCount++;
                        }
                    }
                }
            }

            protected override void OnResourceChanged()
            {
                Owner.OnResourceChanged();
            }
        }

        #endregion

        #region SpreadInfo

        private sealed class SpreadInfo : BMObject.SpreadInfo
        {
            internal SpreadInfo(ResourceAssignment owner, ResourceAmountType amountType)
                : base(owner, amountType)
            {
            }

            /// <summary>
            /// A calculable spread delegates to Owner.Spread. Otherwise the spread starts with
            /// WeightedAvg on the proposal curve, or with Load when there is no curve.
            /// </summary>
            internal override void InitializeNew()
            {
                if (IsCalculable())
                    Owner.Spread.InitializeNew();
                else
                {
                    Curve curve = Owner.ParentProposal.Curve;
                    SpreadMethod method = curve != null ? SpreadMethod.WeightedAvg : SpreadMethod.Load;
                    InitializeNew(method, curve);
                }
            }

            public override bool SupportsActuals()
            {
                return true;
            }

            protected override bool IsActualCore(TimeFrame timescaledPeriod)
            {
                return Owner.dataBuffer.AmountActuals.Contains(timescaledPeriod);
            }

            protected override bool AnyActualsCore()
            {
                return Owner.dataBuffer.AmountActuals.Count > 0;
            }

            /// <summary>
            /// With outside true this reports any actual outside the period; with outside false,
            /// any actual inside it.
            /// </summary>
            protected override bool AnyActualsCore(TimePeriod timescaledPeriod, bool outside)
            {
                foreach (TimeFrame period in Owner.dataBuffer.AmountActuals)
                    if (timescaledPeriod.Includes(period) != outside)
                        return true;

                return false;
            }

            protected override void SetActualCore(TimeFrame timescaledPeriod, bool set)
            {
                if (set)
                    Owner.dataBuffer.AmountActuals.Add(timescaledPeriod);
                else
                    Owner.dataBuffer.AmountActuals.Remove(timescaledPeriod);
            }

            protected override void ClearActualsCore()
            {
                Owner.dataBuffer.AmountActuals.Clear();
            }

            /// <summary>
            /// Walks backward so RemoveAt keeps the remaining indices valid. The callback is nulled
            /// after its first call, so it runs at most once.
            /// </summary>
            protected override bool ClearActualsOutsideCore(TimePeriod timescaledPeriod, Action beforeRemoveFirst)
            {
                bool cleared = false;

                ResourceAssignmentDataBuffer dataBuffer = Owner.dataBuffer;
                for (int i = dataBuffer.AmountActuals.Count - 1; i >= 0; i--)
                    if (!timescaledPeriod.Includes(dataBuffer.AmountActuals.GetAt(i)))
                    {
                        if (beforeRemoveFirst != null)
                        {
                            beforeRemoveFirst();
                            beforeRemoveFirst = null;
                        }

                        dataBuffer.AmountActuals.RemoveAt(i);
                        cleared = true;
                    }

                return cleared;
            }

            protected override IReadOnlyList<TimeFrame> GetActualPeriodsCore()
            {
                return Owner.dataBuffer.AmountActuals;
            }

            /// <summary>
            /// Cost actuals also make periods amount-enforcing, so spread operations treat a period
            /// holding cost actuals like an actual period.
            /// </summary>
            protected override bool AnyAmountEnforcingPeriods()
            {
                return base.AnyAmountEnforcingPeriods()
                    || Owner.dataBuffer.CostActuals.Count > 0;
            }

            protected override bool IsAmountEnforcingPeriodCore(TimeFrame timescaledPeriod)
            {
                return base.IsAmountEnforcingPeriodCore(timescaledPeriod)
                    || Owner.dataBuffer.CostActuals.Any(timescaledPeriod);
            }

            protected override IEnumerable<TimeFrame> GetAmountEnforcingPeriods()
            {
                // The base periods are merged with the periods that hold cost actuals.
                return Merge(base.GetAmountEnforcingPeriods(), Owner.dataBuffer.CostActuals.Periods);
            }

            protected override TimePeriod GetAmountEnforcingPeriodRange()
            {
                return base.GetAmountEnforcingPeriodRange().Combine(Owner.dataBuffer.CostActuals.PeriodRange);
            }

            protected override void ClearAmountEnforcingPeriod(TimeFrame timescaledPeriod)
            {
                base.ClearAmountEnforcingPeriod(timescaledPeriod);
                // Clearing an enforcing period also drops every cost actual in that period.
                Owner.dataBuffer.CostActuals.Remove(timescaledPeriod);
            }

            protected override void ClearAmountEnforcingPeriods()
            {
                base.ClearAmountEnforcingPeriods();
                Owner.dataBuffer.CostActuals.Clear();
            }

            protected override bool ClearAmountEnforcingPeriodsOutsideCore(TimePeriod timescaledPeriod, Action beforeRemoveFirst)
            {
                var cleared = base.ClearAmountEnforcingPeriodsOutsideCore(timescaledPeriod, beforeRemoveFirst);
                // The callback is passed on only if the base cleared nothing, so across both
                // clears it runs at most once, before the first removal.
                cleared |= Owner.DataBuffer.CostActuals.ClearOutside(timescaledPeriod, cleared ? null : beforeRemoveFirst);
                return cleared;
            }
        }

        #endregion
    }
}
