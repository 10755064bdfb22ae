/*
 * Keeps a material assignment in step with its parent assembly assignment and computes its
 * escalated costs. A change made outside editing goes through OnChangedCore, which refreshes
 * derived state and drops cached costs. It then pushes the change down through NotifyChildren and
 * OnParentChanged, and up through NotifyParent and OnChildChanged, and tells the parent collection
 * and the task's lists. SyncWithParent copies the parent's quantities, inactive status, task,
 * spread and FYFactors into the child as the Link*Core switches allow, and reports whether
 * anything changed. SetMaterialInfo and SetTask reset dependent data when a material or task is
 * assigned, and ProcessMaterialElements and ResetMaterialContentCore create or delete elements and
 * associated costs through the current edit context.
 */
using System;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class MaterialAssignment : 
		BusinessEntity<Proposal, MaterialAssignmentCollection, MaterialAssignment, MaterialAssignmentData, MaterialAssignmentDataBuffer, MaterialAssignmentEditContext>.BMObject,
		INameProvider,
		IDescriptionProvider,
		ITimescaleProvider,
		ISpreadContainer,
		ITimescaledConstrainingPeriodProvider,
		ICustomFieldContainer, 
		IResourceAssignmentInfoContainer, 
		IResourceAssignmentSource, 
		IResourceAssignmentProvider,
		ICoreResourceAssignment,
		IResourceAssignment,
		ITaskInfoProvider,
		IBaseMaterial,
		IStandardObject,
		IFlexShiftTarget,
		IProposalCurrencyChangeTarget,
		ICopyable<MaterialAssignment>,
		ILibraryReferenceContainer {

		#region Computations

		/// <summary>
		/// Escalated unit cost for a period: the weighted escalation factor times the unit cost, so
		/// a factor of 1.05 on a unit cost of 200 gives 210.
		/// </summary>
		private double GetEscalatedCost(TimeFrame period) {
			double escFactor = GetEscalationFactorCore(period);
			return escFactor * dataBuffer.UnitCost.Value;
		}
		/// <summary>
		/// Scales the escalated cost by the target and volume factors: 210 × 0.9 × 1.1 = 207.9.
		/// </summary>
		private double GetPeriodCost(TimeFrame period) {
			double escFactor = GetEscalatedCost(period), taFactor = dataBuffer.GetTargetFactor(), voFactor = dataBuffer.GetVolumeFactor();
			return escFactor * taFactor * voFactor;
		}
		/// <summary>
		/// Public queries take the synchronization scope and check accessibility before reading the
		/// buffer.
		/// </summary>
		public bool IsCostProvider() {
			using (this.OpenSynchronizationScope()) {
				EnsureIsAccessible();
				return dataBuffer.IsCostProvider();
			}
		}
		public bool HasPerPeriodEscalationFactors() {
			using (this.OpenSynchronizationScope()) {
				EnsureIsAccessible();
				return dataBuffer.PerPeriodEscalationFactors();
			}
		}
		/// <summary>
		/// Only valid for cost providers. With per-period factors the result depends on the period.
		/// Otherwise the single stored factor is returned for any period.
		/// </summary>
		public double GetEscalationFactor(TimeFrame period) {
			using (this.OpenSynchronizationScope()) {
				EnsureIsAccessible();
				EnsureStateCondition(dataBuffer.IsCostProvider());
				if (dataBuffer.PerPeriodEscalationFactors())
					return GetEscalationFactorCore(period);
				else
					return dataBuffer.GetEscalationFactor();
			}
		}

		#endregion

		#region Services

		/// <summary>
		/// Sums each overlapping escalation-rate period's factor times its integer weight from
		/// GetWeightedRatePeriods, on the library's escalation timescale and the proposal's base
		/// date. The sum is divided by the total weight only when that weight exceeds 1. Weights 2
		/// and 1 with factors 1.0 and 1.3 give (2.0 + 1.3) / 3 = 1.1. A single weight of 1 returns
		/// its factor, and no periods at all return 0. The cast requires Material to be an
		/// IMaterialLibraryComponent.
		/// </summary>
		private double GetEscalationFactorCore(TimeFrame period) {
			double total = 0;
			int count = 0;
			foreach (var entry in ParentProposal.GetWeightedRatePeriods(
				period, ((IMaterialLibraryComponent)dataBuffer.Material).ParentMaterialLibrary.EscalationRateTable.Timescale, ParentProposal.EscalationRateBaseDate)) {
				total += dataBuffer.MatCostSource.GetEscalationFactor(entry.Key) * entry.Value;
				count += entry.Value;
			}
			if (count > 1)
				total /= count;
			return total;
		}

		#endregion

		#region SpreadInfo

		/// <summary>
		/// Each access builds a new SpreadInfo in the buffer's current input mode.
		/// </summary>
		public SpreadInfo Spread {
			get {
				return new SpreadInfo(this, dataBuffer.InputMode);
			}
		}
		/// <summary>
		/// Fixed to distribution mode, whatever InputMode holds.
		/// </summary>
		public SpreadInfo DistributedSpread {
			get { return new SpreadInfo(this, MaterialAssignmentInputMode.Distribution); }
		}
		public SpreadInfo DirectSpread {
			get { return new SpreadInfo(this, MaterialAssignmentInputMode.Direct); }
		}

		#endregion

		#region IResourceAssignmentBase

		/// <summary>
		/// Looked up on the proposal from the assigned resource and its rate band.
		/// </summary>
		private RateType InternalRateType {
			get { return ParentProposal.GetRateType(dataBuffer.ResourceAssignmentInfo.Resource, dataBuffer.ResourceAssignmentInfo.RateBand); }
		}

		#endregion

		#region Operations

		private void SetDirectMode() {
			DirectSpread.Activate();
		}
		/// <summary>
		/// Resets the spread buffer and empties FYFactors. SetTask calls this whenever a previous
		/// task is replaced or removed.
		/// </summary>
		private void ClearSpreadInfo() {
			Spread.Reset(dataBuffer.Spread);
			dataBuffer.FYFactors.Clear();
		}

		#endregion

		#region Services

		/// <summary>
		/// Treats null and the empty string as equal.
		/// </summary>
		private static bool DataEquals(string x, string y) {
			return (x ?? string.Empty) == (y ?? string.Empty);
		}
		/// <summary>
		/// Flags, task and standard data are compared first. Cost fields are compared only when
		/// both buffers are cost providers, which the preceding check makes equal. Task, Currency,
		/// MatCostSource and MatCostRule are compared by reference.
		/// </summary>
		private static bool MasterDataEquals(MaterialAssignmentDataBuffer x, MaterialAssignmentDataBuffer y) {
			if (x.Flags != y.Flags)
				return false;
			if (!ReferenceEquals(x.Task, y.Task))
				return false;
			if (!BOStandardDataBuffer.Equals(x, y))
				return false;
			if (!MaterialInfoDataEquals(x, y))
				return false;
			if (!x.ResourceAssignmentInfo.MasterDataEquals(y.ResourceAssignmentInfo))
				return false;
			if (x.IsCostProvider() != y.IsCostProvider())
				return false;
			if (x.IsCostProvider()) {
				if (x.UnitCost != y.UnitCost)
					return false;
				if (!ReferenceEquals(x.Currency, y.Currency))
					return false;
				if (x.EscalationFactor != y.EscalationFactor)
					return false;
				if (x.TargetFactor != y.TargetFactor)
					return false;
				if (x.VolumeFactor != y.VolumeFactor)
					return false;
			}
			// CostSource and CostRule treat null as empty. The Text fields and Comments below use
			// plain ==, so there null and "" differ.
			if (!DataEquals(x.CostSource, y.CostSource))
				return false;
			if (!ReferenceEquals(x.MatCostSource, y.MatCostSource))
				return false;
			if (!DataEquals(x.CostRule, y.CostRule))
				return false;
			if (!ReferenceEquals(x.MatCostRule, y.MatCostRule))
				return false;
			if (!QuantityDataEquals(x, y))
				return false;
			if (x.Text1 != y.Text1)
				return false;
			if (x.Text2 != y.Text2)
				return false;
			if (x.Text3 != y.Text3)
				return false;
			if (x.Text4 != y.Text4)
				return false;
			if (x.FromQty != y.FromQty)
				return false;
			if (x.ToQty != y.ToQty)
				return false;
			if (x.Comments != y.Comments)
				return false;
			return true;
		}
		/// <summary>
		/// Same material object by reference, and names equal with null treated as empty.
		/// </summary>
		private static bool MaterialIdentityDataEquals(MaterialAssignmentDataBuffer x, MaterialAssignmentDataBuffer y) {
			return ReferenceEquals(x.Material, y.Material) && DataEquals(x.MaterialName, y.MaterialName);
		}
		/// <summary>
		/// Description, part number and unit of measure count only for free-text assignments.
		/// Because the identity check passed, a null Material on x means a null Material on y.
		/// </summary>
		private static bool MaterialInfoDataEquals(MaterialAssignmentDataBuffer x, MaterialAssignmentDataBuffer y) {
			if (!MaterialIdentityDataEquals(x, y))
				return false;
			if (x.Material == null) {
				if (!DataEquals(x.MaterialDescription, y.MaterialDescription))
					return false;
				if (!DataEquals(x.PartNumber, y.PartNumber))
					return false;
				if (!DataEquals(x.UnitOfMeasure, y.UnitOfMeasure))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Exact equality on every quantity, including doubles, so no tolerance applies.
		/// </summary>
		private static bool QuantityDataEquals(MaterialAssignmentDataBuffer x, MaterialAssignmentDataBuffer y) {
			return x.UnitQty == y.UnitQty &&
				x.ShipQty == y.ShipQty &&
				x.InventoryQty == y.InventoryQty &&
				x.MfgYieldPercent == y.MfgYieldPercent &&
				x.DestructiveEvalQty == y.DestructiveEvalQty;
		}

		#endregion

		#region Lifecycle Management

		/// <summary>
		/// A root assignment has no parent to notify.
		/// </summary>
		private void NotifyParent() {
			if (!this.IsRoot()) {
				ParentMaterial.OnChildChanged();
			}
		}
		/// <summary>
		/// Returns early when the total cost is already invalid and the unit cost either is already
		/// invalid or belongs to a cost provider, which InvalidateCosts leaves valid. Nothing
		/// cached is left to drop in that case. Otherwise the change is passed upward only, and not
		/// while updating or undoing.
		/// </summary>
		private void OnChildChanged() {
			if (!dataState.IsUnitCostValid || dataBuffer.IsCostProvider()) {
				if (!dataState.IsTotalCostValid) {
					return;
				}
			}
			if (!StateIsAnyOf(StateFlags.Updating | StateFlags.Undoing)) {
				OnChangedCore(true, false, true, true);
			}
		}
		/// <summary>
		/// Only assemblies with a created, non-empty children collection fan out.
		/// </summary>
		private void NotifyChildren() {
			if (dataBuffer.Type == MaterialType.Assembly && children != null && children.CoreCount > 0) {
				foreach (MaterialAssignment child in children.items) {
					child.OnParentChanged();
				}
			}
		}
		/// <summary>
		/// Propagates down but not back to the parent (notifyParent false), so the change does not
		/// bounce between levels.
		/// </summary>
		private void OnParentChanged() {
			if (SyncWithParent(false)) {
				OnChangedCore(false, true, true, true);
			}
		}
		/// <summary>
		/// Unless useCurrentDataBuffer is set, a parent that is editing and not new supplies its
		/// OriginalDataBuffer, so uncommitted parent edits do not flow down. Returns true when the
		/// parent quantities changed or a validation-relevant state changed.
		/// </summary>
		private bool SyncWithParent(bool useCurrentDataBuffer) {
			MaterialAssignment parent = ParentMaterial;
			MaterialAssignmentDataBuffer parentDataBuffer = useCurrentDataBuffer || !parent.IsEditing() || parent.IsNew() ? parent.dataBuffer : parent.editContext.OriginalDataBuffer;
			DataState oldState = dataState;
			// While initializing, hasDataChanged is forced true, and the "was" flags below are all
			// false, so any active state counts as a transition.
			bool isInitialized = !StateIs(StateFlags.Initializing);
			dataState.ParentShipQty = parentDataBuffer.TotalShipQty;
			dataState.ParentTotQty = parentDataBuffer.TotalMfgStartQty;
			// Inactivity is inherited. A parent that is inactive or marked Override makes this
			// element, and through later syncs its descendants, inactive.
			dataState.IsInactiveElement = parent.dataState.IsInactiveElement || parentDataBuffer.Override;
			bool hasDataChanged = !isInitialized || dataState.ParentShipQty != oldState.ParentShipQty || dataState.ParentTotQty != oldState.ParentTotQty;
			bool hasValidationChanged = false;
			bool wasNotInactiveAndIsMatSpecialist = isInitialized && !oldState.IsInactiveElement && !oldState.IsCostProvider;
			bool wasNotInactiveAndIsCostSpecialist = isInitialized && !oldState.IsInactiveElement && oldState.IsCostProvider;
			bool isNotInactiveAndIsMatSpecialist = !dataState.IsInactiveElement && !dataBuffer.IsCostProvider();
			bool isNotInactiveAndIsCostSpecialist = !dataState.IsInactiveElement && dataBuffer.IsCostProvider();
			// Becoming an active cost provider re-validates Resource.
			if (wasNotInactiveAndIsCostSpecialist != isNotInactiveAndIsCostSpecialist) {
				if (isInitialized && isNotInactiveAndIsCostSpecialist && editContext != null)
					editContext.ValidationManager.Invalidate(PropertyIds.Resource);
				hasValidationChanged = true;
			}
			// Becoming an active material specialist while the parent is updating marks linked
			// data as modified.
			if (wasNotInactiveAndIsMatSpecialist != isNotInactiveAndIsMatSpecialist) {
				if (isInitialized && isNotInactiveAndIsMatSpecialist && editContext != null && parent.StateIs(StateFlags.Updating))
					editContext.ModificationFlags[DataFlags.LinkedData] = true;
				hasValidationChanged = true;
			}
			bool hasTaskChanged = SyncWithParentTask();
			bool hasSpreadChanged = SyncWithParentSpread(dataBuffer.Spread);
			bool hasFYFactorsChanged = SyncWithParentFYFactors();
			// FiscalYearFactor rules are re-run when only one of spread and FYFactors changed
			// while editing.
			if (hasSpreadChanged != hasFYFactorsChanged && IsEditing()) {
				((ICoreObject)this).InvalidateRules(PropertyIds.FiscalYearFactor);
			}
			hasValidationChanged |= (hasTaskChanged || hasSpreadChanged || hasFYFactorsChanged);
			// New parent quantities are reapplied to the spread, and the cached costs are
			// invalidated.
			if (hasDataChanged) {
				Spread.ApplyOwnersAmount();
				InvalidateCosts();
			}
			return hasDataChanged || hasValidationChanged;
		}
		/// <summary>
		/// Only while the task link is on. Rules are invalidated only while editing and past
		/// initialization.
		/// </summary>
		private bool SyncWithParentTask() {
			if (LinkTaskCore) {
				Task oldtTask = dataBuffer.Task, newTask = ParentMaterial.dataBuffer.Task;
				if (!ReferenceEquals(oldtTask, newTask)) {
					dataBuffer.Task = newTask;
					if (IsEditing() && !StateIs(StateFlags.Initializing)) {
						((ICoreObject)this).InvalidateRules(PropertyIds.Task);
					}
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Copies the parent's input mode and spread into the given buffer. The buffer is
		/// Spread.Buffer from OnLinkSpreadPropertyChanged and dataBuffer.Spread from
		/// SyncWithParent. Clearing calcSpreadBuffer forces the calculated spread to be rebuilt.
		/// </summary>
		private bool SyncWithParentSpread(SpreadBuffer buffer) {
			MaterialAssignmentDataBuffer parentDataBuffer = ParentMaterial.dataBuffer;
			if (LinkSpreadCore) {
				if (dataBuffer.InputMode != parentDataBuffer.InputMode || ParentSpreadChanged(parentDataBuffer.Spread)) {
					dataBuffer.InputMode = parentDataBuffer.InputMode;
					Spread.Copy(parentDataBuffer.Spread, buffer);
					this.calcSpreadBuffer = null;
					return true;
				}
			}
			return false;
		}
		private bool SyncWithParentFYFactors() {
			return SyncWithParentFYFactors(dataBuffer.Spread);
		}
		/// <summary>
		/// Copies only when the method uses FYFactors, the link is on and the values differ.
		/// Cloning gives the child its own copy. Non-discrete methods mark their periods for
		/// rebuilding.
		/// </summary>
		private bool SyncWithParentFYFactors(SpreadBuffer spreadBuffer) {
			if (General.SpreadInfo.UsesFYFactors(spreadBuffer.Method) && LinkFYFactorsCore && !dataBuffer.FYFactors.DataEquals(ParentMaterial.dataBuffer.FYFactors)) {
				dataBuffer.FYFactors = ParentMaterial.dataBuffer.FYFactors.Clone();
				if (!spreadBuffer.Method.IsDiscrete())
					spreadBuffer.PeriodsBuilt = false;
				return true;
			}
			return false;
		}
		/// <summary>
		/// A discrete parent spread always counts as changed. Otherwise the method, the curve
		/// reference and the period are compared.
		/// </summary>
		private bool ParentSpreadChanged(SpreadBuffer parentSpread) {
			SpreadBuffer currentSpread = dataBuffer.Spread;
			if (parentSpread.Method.IsDiscrete())
				return true;
			return currentSpread.Method != parentSpread.Method ||
				!ReferenceEquals(currentSpread.Curve, parentSpread.Curve) ||
				currentSpread.Period != parentSpread.Period;
		}
		internal bool HasTask() {
			return dataBuffer.Task != null;
		}
		#endregion
		#region IFlexShiftTarget

		/// <summary>
		/// A root or unlinked spread shifts itself. A root in direct mode then takes the shifted
		/// total as ShipQty, so a spread summing to 120 against ShipQty 100 sets ShipQty to 120. A
		/// linked child with unlinked FYFactors only checks its factors against the parent's
		/// effective period. Associated costs are always processed.
		/// </summary>
		void IFlexShiftTarget.FlexShift(FlexShiftOperation operation) {
			if (IsRoot() || !LinkSpreadCore) {
				Spread.FlexShift(operation);
				if (dataBuffer.InputMode == MaterialAssignmentInputMode.Distribution || !IsRoot())
					Spread.ApplyOwnersAmount();
				else {
					double totalMfg = dataBuffer.Spread.GetTotalAmount();
					if (totalMfg != this.dataBuffer.ShipQty) {
						this.dataBuffer.ShipQty = totalMfg;
						OnQuantityDataChanged();
					}
				}
			} else if (!LinkFYFactorsCore) {
				MaterialAssignment parent = ParentMaterial;
				TimePeriod completionPeriod = parent.Spread.GetEffectivePeriodCore(parent.dataBuffer.Spread, null);
				Spread.EnsureCanProcessFYFactors(operation, completionPeriod);
			}
			foreach (MaterialAssignmentAssociatedCost assocCost in AssociatedCosts.items) {
				operation.Process(assocCost);
			}
		}

		General.SpreadInfo ISpreadContainer.Spread {
			get { return Spread; }
		}

		#endregion

		/// <summary>
		/// Cached on the edit context and looked up again when empty or when the material changed.
		/// A root has no element. The parent's material must be an Assembly.
		/// </summary>
		private AssemblyElement GetAssemblyElement() {
			if (this.EditContext.assemblyElement == null || !ReferenceEquals(this.EditContext.assemblyElement.Material, this.dataBuffer.Material)) {
				this.EditContext.assemblyElement = null;
				if (!this.IsRoot()) {
					this.EditContext.assemblyElement = ((Assembly)ParentMaterial.Material).Elements.Find(dataBuffer.Material);
				}
			}
			return this.EditContext.assemblyElement;
		}
		/// <summary>
		/// Adds one child assignment per assembly element and one associated cost per material
		/// associated cost, all under this edit context, with property security suppressed. Each
		/// new item either ends its edit or has it cancelled before the exception is rethrown.
		/// </summary>
		private void ProcessMaterialElements() {
			IMaterial material = dataBuffer.Material;
			if (material == null)
				return;
			using (SecurityContext.CurrentScope.SuppressPropertySecurity()) {
				if (material.Type == MaterialType.Assembly) {
					foreach (AssemblyElement item in ((Assembly)material).Elements.items) {
						MaterialAssignment child = this.Elements.AddNew(this.editContext);
						try {
							child.Material = item.Material;
							child.EndEdit(this.editContext);
						} catch {
							child.CancelEdit(this.editContext);
							throw;
						}
					}
				}
				MaterialAssignmentAssociatedCostCollection assocCosts = AssociatedCosts;
				foreach (MaterialAssociatedCost item in material.AssociatedCosts.items) {
					MaterialAssignmentAssociatedCost assocCost = assocCosts.AddNew(this.editContext);
					try {
						assocCost.CoreInitializeFrom(item);
						assocCost.EndEdit(this.editContext);
					} catch {
						assocCost.CancelEdit(this.editContext);
						throw;
					}
				}
			}
		}
		/// <summary>
		/// Uses the type before the edit began, so the elements of a former assembly are deleted
		/// even if the new material is a part.
		/// </summary>
		private void ResetMaterialContentCore() {
			if (this.editContext.OriginalDataBuffer.Type == MaterialType.Assembly) {
				DeleteElementsCore();
			}
			DeleteAssociatedCostsCore();
		}
		private void DeleteElementsCore() {
			if (this.children != null) {
				// Deletes from the end so the remaining indexes stay valid.
				for (int index = children.CoreCount - 1; index >= 0; index--) {
					children[index].Delete(editContext);
				}
			}
		}
		private void DeleteAssociatedCostsCore() {
			if (this.associatedCosts != null) {
				for (int index = associatedCosts.CoreCount - 1; index >= 0; index--) {
					associatedCosts[index].Delete(editContext);
				}
			}
		}
		private string GenerateName(string baseName) {
			return GenerateName(baseName, item => true);			
		}
		/// <summary>
		/// The first candidate is baseName itself, then suffixes 1, 2, 3 are tried until no name in
		/// the collection's index matches filter. If "Bolt" and "Bolt1" are taken, the result is
		/// "Bolt2". Indexes are updated first so the lookup sees current names.
		/// </summary>
		private string GenerateName(string baseName, Func<MaterialAssignment, bool> filter) {
			string name = baseName;
			this.parentCollection.Manager.UpdateIndexes();
			int count = 1;
			while (this.parentCollection.Manager.nameIndex.FindAll(name).Any(filter)) {
				string suffix = count.ToString();
				// Keeps the result at 255 characters or fewer. A 254-character base fits with "1",
				// but with "10" it is cut to 253, and that cut persists for later suffixes.
				if (baseName.Length + suffix.Length > 255)
					baseName = baseName.Substring(0, 255 - suffix.Length);
				name = baseName + suffix;
				count++;
			}
			return name;
		}
		/// <summary>
		/// Summary tasks are rejected. Both the old and the new task must allow content changes
		/// before anything is modified.
		/// </summary>
		private void SetTask(Task task) {
			Task oldTask = dataBuffer.Task;
			if (task != null && task.Type == TaskType.Summary)
				throw BOPropertyExceptions.InvalidValue(this, MaterialAssignment.TaskProperty.GetDescriptor(), task, BOPropertyExceptionMessage.CannotAssignSummaryTask, false);
			if (oldTask != null)
				oldTask.DemandModifyContentPermission(this);
			if (task != null)
				task.DemandModifyContentPermission(this);
			dataBuffer.Task = task;
			// An explicit task breaks every link to the parent.
			if (!IsRoot()) {
				LinkTaskCore = false;
				LinkSpreadCore = false;
				LinkFYFactorsCore = false;
			}
			// Moving between tasks both clears the spread and rebuilds it from the owner's amount.
			if (oldTask != null)
				ClearSpreadInfo();
			if (task != null) {
				Spread.InitializeNew();
				Spread.ApplyOwnersAmount();
			}
		}
		private void SetMaterialInfo(IMaterial material, string name) {
			// True when a free-text name exists and either a library material is being assigned or
			// the name is being cleared. All snapshot and cost data is then wiped.
			bool clearMaterialInfo = !string.IsNullOrEmpty(dataBuffer.MaterialName) && (material != null || string.IsNullOrEmpty(name));
			if (clearMaterialInfo) {
				dataBuffer.MaterialName = null;
				dataBuffer.MaterialDescription = null;
				dataBuffer.PartNumber = null;
				dataBuffer.UnitOfMeasure = null;
				ClearCostInfo(false, true);
				ClearCostRuleInfo(false, true);
				SetBaseUnitCost(0);
			}
			// Free-text branch. If a library material was linked, its description, part data for a
			// Part and base cost (for non-cost providers) are kept as a snapshot, and Override and
			// Protected are cleared. Then the link is dropped and the name stored.
			if (material == null) {
				if (!string.IsNullOrEmpty(name)) {
					IMaterial m = dataBuffer.Material;
					if (m != null) {
						dataBuffer.MaterialDescription = m.Description;
						foreach (ICoreCustomFieldDefinition definition in dataBuffer.CustomFields.Definitions.ItemsCore<ICoreCustomFieldDefinition>()) {
							CustomFieldValue? value = dataBuffer.CustomFields.GetValue(definition.Position);
							if (value.HasValue && !value.Value.IsOverride)
								dataBuffer.CustomFields.SetValue(definition.Position, value);
						}
						Part part = m.Type == MaterialType.Part ? (Part)m : null;
						dataBuffer.PartNumber = part != null ? part.PartNumber : null;
						dataBuffer.UnitOfMeasure = part != null ? part.UnitOfMeasure : null;
						if (!dataBuffer.IsCostProvider())
							InitializeBaseUnitCost();
						dataBuffer.Override = false;
						dataBuffer.Protected = false;
					}
				}
				dataBuffer.Material = null;
				dataBuffer.MaterialName = name;
			} else {
				dataBuffer.Material = material;
				dataBuffer.CustomFields.Clear();
				dataBuffer.ResourceAssignmentInfo.InitializeDefaults();
				dataBuffer.ResourceAssignmentInfo.Resource = material.Resource;
				for (int index = 0; index < material.ResourceFields.Count; index++) {
					dataBuffer.ResourceAssignmentInfo.ResourceFields.SetValue(index, material.ResourceFields[index]);
				}
				dataBuffer.Comments = material.Comments;
				SetLibraryQuantities();
				dataBuffer.Override = material.Type == MaterialType.Assembly && ((Assembly)material).Override;
				if (dataBuffer.IsCostProvider()) {
					SetBaseUnitCost(material.UnitCost, material.Currency, false);
				} else {
					dataBuffer.Currency = null;
				}
				ResetFactors();
				dataBuffer.CostSource = General.Material.Properties.CostSourceProperty.GetDescriptor().GetValueOrDefault(material);
				name = material.Name;
			}
			ClearCostInfo(true, false);
			ClearCostRuleInfo(true, false);
			// A generated unique name is given only when the assignment has none.
			if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(dataBuffer.Name)) {
				dataBuffer.Name = GenerateName(name);
			}
			ValidationManager.Invalidate();
		}

		/// <summary>
		/// A root, or an element not found in the parent assembly, takes the material's own
		/// quantities and leaves UnitQty unchanged. Otherwise the assembly element's quantities,
		/// including UnitQty, are used.
		/// </summary>
		private void SetLibraryQuantities() {
			AssemblyElement element = GetAssemblyElement();
			if (element == null) {
				IMaterial material = dataBuffer.Material;
				dataBuffer.InventoryQty = material.InventoryQty;
				dataBuffer.DestructiveEvalQty = material.DestructiveEvalQty;
				dataBuffer.MfgYieldPercent = material.MfgYieldFactor;
			} else {
				dataBuffer.UnitQty = element.Quantity;
				dataBuffer.InventoryQty = element.InventoryQty;
				dataBuffer.DestructiveEvalQty = element.DestructiveEvalQty;
				dataBuffer.MfgYieldPercent = element.MfgYieldFactor;
			}
			OnQuantityDataChanged();
		}

		/// <summary>
		/// Calculated and resource spreads are always dropped. While editing, derived state, cost
		/// invalidation and propagation are skipped, but collections are still notified.
		/// </summary>
		private void OnChangedCore(bool notifyParent = true, bool notifyChildren = true, bool notifyCollections = true, bool notifyAssocCosts = true) {
			Task oldTask = this.dataState.Task;
			bool wasTaskResourceAssign = this.IsTaskResourceAssignment;
			this.calcSpreadBuffer = null;
			InvalidateResourceSpreads();
			if (!IsEditing()) {
				if (dataBuffer.Task != null)
					Spread.ApplyOwnersAmount();
				UpdateDataState();
				InvalidateCosts();
				if (notifyChildren)
					NotifyChildren();
				if (notifyParent)
					NotifyParent();
				if (notifyAssocCosts) {
					foreach (MaterialAssignmentAssociatedCost assocCost in AssociatedCosts.items) {
						assocCost.OnParentChanged();
					}
				}
			}
			if (notifyCollections) {
				this.parentCollection.ItemChanged(this);
				// Task lists are notified only when UpdateDataState kept the same task.
				// resourceAssignments is notified only when this was and still is a task resource
				// assignment.
				if (dataState.Task != null && ReferenceEquals(dataState.Task, oldTask)) {
					dataState.Task.materialAssignments.OnChanged(this);
					if (wasTaskResourceAssign && IsTaskResourceAssignment)
						dataState.Task.resourceAssignments.OnChanged(this, false);
				}
			}
		}
		/// <summary>
		/// A cost provider's unit cost stays valid, and every total-level value is invalidated.
		/// </summary>
		private void InvalidateCosts() {
			if (!dataBuffer.IsCostProvider())
				dataState.IsUnitCostValid = false;
			InvalidateTotalCost();
		}
		private void InvalidateTotalCost() {
			dataState.IsTotalCostValid = false;
			dataState.IsEscalationFactorValid = false;
			dataState.IsExtendedListPriceValid = false;
			dataState.IsTotalPriceValid = false;
		}
		/// <summary>
		/// Resource validation applies to active elements with a task that are not assemblies,
		/// unless they are overridden assemblies.
		/// </summary>
		private bool HasToValidateResource() {
			return !dataState.IsInactiveElement && dataBuffer.Task != null && (dataBuffer.Type != MaterialType.Assembly || dataBuffer.Override);
		}
		private void OnLinkTaskPropertyChanged() {
			SyncWithParentTask();
		}
		/// <summary>
		/// The owner's amount is reapplied only when the spread changed and a task is set.
		/// </summary>
		private void OnLinkSpreadPropertyChanged() {
			if (SyncWithParentSpread(this.Spread.Buffer) && dataBuffer.Task != null)
				Spread.ApplyOwnersAmount();
		}
		private void OnLinkFYFactorsPropertyChanged() {
			SyncWithParentFYFactors();
		}

		#region Implementation of IResourceAssignmentSource

		ResourceAssignmentSourceType IResourceAssignmentSource.Type {
			get { return ResourceAssignmentSourceType.Material; }
		}
		string IResourceAssignmentSource.Title {
			get {
				return this.Name;
			}
		}
		string IResourceAssignmentProvider.Title {
			get {
				return string.Empty;
			}
		}

		#endregion
		/// <summary>
		/// Handled only when the change context's Update accepts this assignment.
		/// </summary>
		void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext) {
			if (changeContext.Update<MaterialAssignment>(this)) {
				OnCostInfoChangedCore(changeContext);
			}
		}
		#region Implementation of ITaskInfoProvider

		/// <summary>
		/// Returns the task from the derived state, not the buffer.
		/// </summary>
		Task ITaskInfoProvider.Task {
			get {
				return dataState.Task;
			}
		}

		#endregion

		#region Implementation of IResourceAssignment

		IResourceAssignmentSource IResourceAssignment.Source {
			get {
				return this;
			}
		}

		IResourceAssignmentProvider IResourceAssignment.Provider {
			get {
				return this;
			}
		}

		ResourceAssignmentInfo IResourceAssignment.Info {
			get {
				return ResourceAssignmentInfo;
			}
		}

		General.ResourceSpreadInfo IResourceAssignment.Spread {
			get {
				return UnitsSpread;
			}
		}

		General.ResourceSpreadInfo IResourceAssignment.EquivalentHeadsSpread {
			get {
				return new ResourceSpreadInfo(this, ResourceAmountType.EquivalentHeads);
			}
		}

		private ResourceSpreadInfo UnitsSpread {
			get {
				return new ResourceSpreadInfo(this, ResourceAmountType.Units);
			}
		}

		#endregion

		/// <summary>
		/// Dropped buffers are rebuilt on the next resource spread access.
		/// </summary>
		internal void InvalidateResourceSpreads() {
			unitSpreadBuffer = null;
			headSpreadBuffer = null;
		}

		#region Clipboard

		/// <summary>
		/// Copies with CopyOptions.Default.
		/// </summary>
		public void CopyTo(MaterialAssignment target) {
			this.DoCopyTo(target, CopyOptions.Default);
		}
		public void CopyTo(MaterialAssignment target, CopyOptions options) {
			this.DoCopyTo(target, options);
		}

		#endregion
	}
}
