/*
 * Stores a proposal's risk-assessment figures as a child entity that shares the proposal's id and
 * belongs to no parent collection. The values live in `dataBuffer.Data`. Each public property goes
 * through a singleton property descriptor from `Properties`, and `Descriptor` maps property ids to
 * those same singletons. `UpdateContent` and `PushContent` move `Data` between the DTO and the
 * buffer, while `UpdateModificationFlags` marks Master data dirty by comparing against the
 * original buffer. One validation rule requires the two weightings to add up to exactly 1.
 */
namespace VALNOTEC.ProPricer.Model {

	using DataFlags = VALNOTEC.ProPricer.Data.Core.CoreDataFlags;

	/// <summary>
	/// Hangs directly off its Proposal: the parent object is the proposal and the parent collection
	/// is always null.
	/// </summary>
	[global::VALNOTEC.ProPricer.Model.Core.BMRedirectParent]
	[global::VALNOTEC.ProPricer.Model.Core.BODescriptorType(typeof(global::VALNOTEC.ProPricer.Model.RiskAssessments.Descriptor))]
	public sealed class RiskAssessments : global::VALNOTEC.ProPricer.Model.Core.EntityModels.BusinessEntity<global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData, global::VALNOTEC.ProPricer.Model.Core.DataBuffers.RiskAssessmentsDataBuffer, global::VALNOTEC.ProPricer.Model.Core.BOEditContext<global::VALNOTEC.ProPricer.Model.Core.DataBuffers.RiskAssessmentsDataBuffer>>, global::VALNOTEC.ProPricer.Model.General.IParentContent, global::VALNOTEC.ProPricer.Model.General.INotifyChanged {

		/// <summary>
		/// Assigned once in `OnPreinitialize`. It supplies the id, the lock key and the parent
		/// object.
		/// </summary>
		private Proposal parent;

		internal RiskAssessments() { }

		/// <summary>
		/// `OnPreinitialize` must run first because `PullContent` reads `id`, which it sets. A
		/// persistent proposal loads stored Master data; a new one gets a fresh Master DTO whose
		/// `Data` is reset before being handed to the base initializer.
		/// </summary>
		internal void Initialize(Proposal parent) {
			OnPreinitialize(parent);
			global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData data;
			if (parent.IsPersistent()) {
				data = PullContent(DataFlags.Master);
			} else {
				data = new global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData() { DataFlags = DataFlags.Master };
				data.Data.Reset();
			}
			base.Initialize(data);
		}

		/// <summary>
		/// Copies the proposal's id, so this entity is loaded, updated and locked under the same
		/// key as its proposal.
		/// </summary>
		private void OnPreinitialize(Proposal parent) {
			this.parent = parent;
			OnPreInitialize();
			id = parent.Id;
		}

		/// <summary>
		/// Static lookup of the descriptor registered for this type; `GetComponentDescriptor`
		/// returns the same object.
		/// </summary>
		public static global::VALNOTEC.ProPricer.Model.General.BODescriptor GetDescriptor() {
			return global::VALNOTEC.ProPricer.Model.General.BODescriptor.GetDescriptor<RiskAssessments>();
		}

		protected override global::VALNOTEC.ProPricer.Model.General.BODescriptor GetComponentDescriptor() {
			return GetDescriptor();
		}

		public Proposal Parent {
			get {
				return parent;
			}
		}

		/// <summary>
		/// Always null, because this entity is not held in any collection.
		/// </summary>
		public global::VALNOTEC.Core.Null ParentCollection {
			get {
				return null;
			}
		}

		/// <summary>
		/// Internal alias of `Parent`, returning the same proposal.
		/// </summary>
		internal Proposal ParentEntity {
			get {
				return parent;
			}
		}

		protected sealed override global::VALNOTEC.ProPricer.Model.General.CoreObject GetParentObject() {
			return parent;
		}

		protected sealed override global::VALNOTEC.ProPricer.Model.General.CoreCollection GetParentCollection() {
			return null;
		}

		/// <summary>
		/// The update command is keyed by `id`, which is the proposal's id.
		/// </summary>
		internal sealed override global::VALNOTEC.ProPricer.Data.Core.Modification GetUpdateCommand(global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData data) {
			return global::VALNOTEC.ProPricer.Data.Core.Modification.UpdateEntity<RiskAssessments, global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData>(id, data);
		}

		/// <summary>
		/// Reads stored data for `id` with the requested flags; `Initialize` uses this with Master.
		/// </summary>
		protected override global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData PullContent(global::VALNOTEC.ProPricer.Data.Core.CoreDataFlags flags) {
			return DataManager.GetEntityData<RiskAssessments, global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData>(id, flags);
		}

		/// <summary>
		/// Nothing extra is needed here; a new entity's starting values come from the reset in
		/// `Initialize`.
		/// </summary>
		protected override void OnInitializeNew() {
		}

		/// <summary>
		/// Replaces the buffer's whole `Data` payload with the source's payload.
		/// </summary>
		protected override void UpdateContent(global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData source) {
			dataBuffer.Data = source.Data;
		}

		/// <summary>
		/// Mirror of `UpdateContent`: writes the buffer's `Data` into the outgoing DTO.
		/// </summary>
		protected override void PushContent(global::VALNOTEC.ProPricer.Data.Core.DTO.RiskAssessmentsData target) {
			target.Data = dataBuffer.Data;
		}

		/// <summary>
		/// The Master flag tracks value equality with the original buffer, not whether a setter
		/// ran. For example, changing `ContractRisk` and then setting it back clears the flag
		/// again.
		/// </summary>
		protected override void UpdateModificationFlags() {
			editContext.SetModificationFlags(DataFlags.Master, !dataBuffer.Data.Equals(editContext.OriginalDataBuffer.Data));
		}

		public event global::System.EventHandler Changed;

		/// <summary>
		/// Base handling runs first, then subscribers are invoked through `SafeInvoke`; the null
		/// check skips the call when nobody is subscribed.
		/// </summary>
		protected override void OnChanged() {
			base.OnChanged();
			if (Changed != null) {
				global::VALNOTEC.ProPricer.Model.General.Extensions.SafeInvoke(Changed, this);
			}
		}

		/// <summary>
		/// The lock is keyed by the parent proposal's id, matching `id`.
		/// </summary>
		protected override global::VALNOTEC.ProPricer.Data.Core.LockKey GetLockKey() {
			return global::VALNOTEC.ProPricer.Data.Core.LockKey.Create<RiskAssessments>(parent.Id);
		}

		/// <summary>
		/// Returns the shared static rule array, so every instance checks the same rules.
		/// </summary>
		protected override global::VALNOTEC.ProPricer.Model.General.BOValidationRule[] GetValidationRules() {
			return rules;
		}

		/// <summary>
		/// Every property accessor goes through its descriptor's `GetValue` and `SetValue` instead
		/// of touching the buffer directly, so descriptor logic such as ranges and required checks
		/// applies to these calls as well.
		/// </summary>
		public double TechnicalConsiderationsValue {
			get {
				return Properties.TechnicalConsiderationsValueProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.TechnicalConsiderationsValueProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double TechnicalConsiderationsWeighting {
			get {
				return Properties.TechnicalConsiderationsWeightingProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.TechnicalConsiderationsWeightingProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double ManagementCostConsiderationsValue {
			get {
				return Properties.ManagementCostConsiderationsValueProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.ManagementCostConsiderationsValueProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double ManagementCostConsiderationsWeighting {
			get {
				return Properties.ManagementCostConsiderationsWeightingProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.ManagementCostConsiderationsWeightingProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double ContractRisk {
			get {
				return Properties.ContractRiskProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.ContractRiskProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Unlike the factor-typed values around it, this property uses a plain decimal descriptor
		/// and is marked required.
		/// </summary>
		public double ProgressPaymentRate {
			get {
				return Properties.ProgressPaymentRateProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.ProgressPaymentRateProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// The only integer property. Its descriptor limits it to 0 to 100 inclusive and marks it
		/// required.
		/// </summary>
		public int ContractLength {
			get {
				return Properties.ContractLengthProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.ContractLengthProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double AssignedEquipmentValue {
			get {
				return Properties.AssignedEquipmentValueProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.AssignedEquipmentValueProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double CostEfficiencyFactor {
			get {
				return Properties.CostEfficiencyFactorProperty.GetDescriptor().GetValue(this);
			}
			set {
				Properties.CostEfficiencyFactorProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// The only rule is the weightings-sum check.
		/// </summary>
		private static readonly global::VALNOTEC.ProPricer.Model.General.BOValidationRule[] rules = new global::VALNOTEC.ProPricer.Model.General.BOValidationRule[] {
			new WeightingsSumValidationRule()
		};

		/// <summary>
		/// Maps each of the nine property ids to its singleton descriptor; any other id is passed
		/// to the base descriptor.
		/// </summary>
		internal sealed class Descriptor : global::VALNOTEC.ProPricer.Model.General.BODescriptor {
			public override global::VALNOTEC.ProPricer.Model.General.IBOPropertyDescriptor GetPropertyDescriptor(global::VALNOTEC.ProPricer.Model.General.BOPropertyId propertyId) {
				if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.TechnicalConsiderationsValue) {
					return Properties.TechnicalConsiderationsValueProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.TechnicalConsiderationsWeighting) {
					return Properties.TechnicalConsiderationsWeightingProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.ManagementCostConsiderationsValue) {
					return Properties.ManagementCostConsiderationsValueProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.ManagementCostConsiderationsWeighting) {
					return Properties.ManagementCostConsiderationsWeightingProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.ContractRisk) {
					return Properties.ContractRiskProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.ProgressPaymentRate) {
					return Properties.ProgressPaymentRateProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.ContractLength) {
					return Properties.ContractLengthProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.AssignedEquipmentValue) {
					return Properties.AssignedEquipmentValueProperty.GetDescriptor();
				} else if (propertyId == global::VALNOTEC.ProPricer.Model.General.PropertyIds.CostEfficiencyFactor) {
					return Properties.CostEfficiencyFactorProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Declares dependence on the two weighting properties only, so changes to the other seven
		/// properties do not involve this rule.
		/// </summary>
		private class WeightingsSumValidationRule : global::VALNOTEC.ProPricer.Model.General.BOValidationRule {
			protected override bool CoreIsDependentOf(global::VALNOTEC.ProPricer.Model.General.BOPropertyId propertyId) {
				return propertyId.IsAnyOf(global::VALNOTEC.ProPricer.Model.General.PropertyIds.TechnicalConsiderationsWeighting, global::VALNOTEC.ProPricer.Model.General.PropertyIds.ManagementCostConsiderationsWeighting);
			}

			/// <summary>
			/// Reads the buffer directly and compares the sum with exact equality. For example,
			/// 0.25 plus 0.75 passes, while 0.5 plus 0.4 fails, marks both weighting properties
			/// invalid and sets the weightings-sum message.
			/// </summary>
			internal override bool Validate(global::VALNOTEC.ProPricer.Model.General.BusinessObject component, ref global::VALNOTEC.ProPricer.Model.General.BOValidationRuleError errorInfo) {
				var data = ((RiskAssessments) component).DataBuffer;
				if (data.Data.ManagementCostConsiderationsWeighting + data.Data.TechnicalConsiderationsWeighting == 1) {
					return true;
				}
				errorInfo.InvalidProperties.Add(global::VALNOTEC.ProPricer.Model.General.PropertyIds.TechnicalConsiderationsWeighting, global::VALNOTEC.ProPricer.Model.General.BOPropertyDescription.TechnicalConsiderationsWeighting);
				errorInfo.InvalidProperties.Add(global::VALNOTEC.ProPricer.Model.General.PropertyIds.ManagementCostConsiderationsWeighting, global::VALNOTEC.ProPricer.Model.General.BOPropertyDescription.ManagementCostConsiderationsWeighting);
				errorInfo.Message = global::VALNOTEC.ProPricer.Model.Core.BOPropertyExceptionMessage.RiskAssessments_InvalidWeightingsSum;
				return false;
			}
		}

		/// <summary>
		/// Groups one descriptor class per property. Each has a private constructor and a static
		/// instance, so there is exactly one descriptor per property, bound to its id from
		/// `PropertyIds`.
		/// </summary>
		public abstract class Properties : global::VALNOTEC.ProPricer.Model.General.BusinessObject.Properties {

			protected Properties() { }

			/// <summary>
			/// The factor descriptors all follow this shape: get reads a field of
			/// `dataBuffer.Data`, and set stores `value.Value` into the same field.
			/// </summary>
			public sealed class TechnicalConsiderationsValueProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalFactorPropertyDescriptor<RiskAssessments> {

				public static TechnicalConsiderationsValueProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private TechnicalConsiderationsValueProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.TechnicalConsiderationsValue) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.TechnicalConsiderationsValue;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.TechnicalConsiderationsValue = value.Value;
				}

				private static readonly TechnicalConsiderationsValueProperty sharedDescriptor = new TechnicalConsiderationsValueProperty();
			}

			/// <summary>
			/// One of the two properties checked by `WeightingsSumValidationRule`.
			/// </summary>
			public sealed class TechnicalConsiderationsWeightingProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalFactorPropertyDescriptor<RiskAssessments> {

				public static TechnicalConsiderationsWeightingProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private TechnicalConsiderationsWeightingProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.TechnicalConsiderationsWeighting) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.TechnicalConsiderationsWeighting;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.TechnicalConsiderationsWeighting = value.Value;
				}

				private static readonly TechnicalConsiderationsWeightingProperty sharedDescriptor = new TechnicalConsiderationsWeightingProperty();
			}

			public sealed class ManagementCostConsiderationsValueProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalFactorPropertyDescriptor<RiskAssessments> {

				public static ManagementCostConsiderationsValueProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private ManagementCostConsiderationsValueProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.ManagementCostConsiderationsValue) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.ManagementCostConsiderationsValue;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.ManagementCostConsiderationsValue = value.Value;
				}

				private static readonly ManagementCostConsiderationsValueProperty sharedDescriptor = new ManagementCostConsiderationsValueProperty();
			}

			/// <summary>
			/// The other weighting in the sum-to-1 check.
			/// </summary>
			public sealed class ManagementCostConsiderationsWeightingProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalFactorPropertyDescriptor<RiskAssessments> {

				public static ManagementCostConsiderationsWeightingProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private ManagementCostConsiderationsWeightingProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.ManagementCostConsiderationsWeighting) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.ManagementCostConsiderationsWeighting;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.ManagementCostConsiderationsWeighting = value.Value;
				}

				private static readonly ManagementCostConsiderationsWeightingProperty sharedDescriptor = new ManagementCostConsiderationsWeightingProperty();
			}

			public sealed class ContractRiskProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalFactorPropertyDescriptor<RiskAssessments> {

				public static ContractRiskProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private ContractRiskProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.ContractRisk) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.ContractRisk;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.ContractRisk = value.Value;
				}

				private static readonly ContractRiskProperty sharedDescriptor = new ContractRiskProperty();
			}

			/// <summary>
			/// Built on the plain decimal descriptor instead of the factor one.
			/// </summary>
			public sealed class ProgressPaymentRateProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalPropertyDescriptor<RiskAssessments> {

				public static ProgressPaymentRateProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private ProgressPaymentRateProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.ProgressPaymentRate) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.ProgressPaymentRate;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.ProgressPaymentRate = value.Value;
				}
				/// <summary>
				/// Required in every context, since the context argument is not consulted.
				/// </summary>
				protected override VALNOTEC.ProPricer.Model.General.BOPropertyAttribute<bool> CoreIsRequired(VALNOTEC.ProPricer.Model.General.IComponentContext context) {
					return true;
				}

				private static readonly ProgressPaymentRateProperty sharedDescriptor = new ProgressPaymentRateProperty();
			}

			/// <summary>
			/// Integer-valued descriptor over the `int` contract length.
			/// </summary>
			public sealed class ContractLengthProperty : global::VALNOTEC.ProPricer.Model.Core.BOIntegerPropertyDescriptor<RiskAssessments, int> {

				public static ContractLengthProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private ContractLengthProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.ContractLength) {
				}

				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<int> value) {
					component.dataBuffer.Data.ContractLength = value.Value;
				}
				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<int> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.ContractLength;
				}

				/// <summary>
				/// The same fixed range applies to every component: 0 and 100 are inside it, while
				/// 101 or −1 fall outside.
				/// </summary>
				protected override VALNOTEC.ProPricer.Data.ValueRange<int> CoreGetRange(RiskAssessments component) {
					return Range(0, 100, VALNOTEC.ProPricer.Data.RangeBounds.Inclusive);
				}

				/// <summary>
				/// Required in every context, since the context argument is not consulted.
				/// </summary>
				protected override VALNOTEC.ProPricer.Model.General.BOPropertyAttribute<bool> CoreIsRequired(VALNOTEC.ProPricer.Model.General.IComponentContext context) {
					return true;
				}

				private static readonly ContractLengthProperty sharedDescriptor = new ContractLengthProperty();
			}

			/// <summary>
			/// Same factor pattern as the other decimal values.
			/// </summary>
			public sealed class AssignedEquipmentValueProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalFactorPropertyDescriptor<RiskAssessments> {

				public static AssignedEquipmentValueProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private AssignedEquipmentValueProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.AssignedEquipmentValue) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.AssignedEquipmentValue;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.AssignedEquipmentValue = value.Value;
				}

				private static readonly AssignedEquipmentValueProperty sharedDescriptor = new AssignedEquipmentValueProperty();
			}

			/// <summary>
			/// Last of the factor-typed properties, following the same read/write pattern.
			/// </summary>
			public sealed class CostEfficiencyFactorProperty : global::VALNOTEC.ProPricer.Model.Core.BODecimalFactorPropertyDescriptor<RiskAssessments> {

				public static CostEfficiencyFactorProperty GetDescriptor() {
					return sharedDescriptor;
				}

				private CostEfficiencyFactorProperty()
					: base(global::VALNOTEC.ProPricer.Model.General.PropertyIds.CostEfficiencyFactor) {
				}

				protected override VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> CoreGetValue(RiskAssessments component) {
					return component.dataBuffer.Data.CostEfficiencyFactor;
				}
				protected override void CoreSetValue(RiskAssessments component, VALNOTEC.ProPricer.Model.General.BOPropertyValue<double> value) {
					component.dataBuffer.Data.CostEfficiencyFactor = value.Value;
				}

				private static readonly CostEfficiencyFactorProperty sharedDescriptor = new CostEfficiencyFactorProperty();
			}
		}
	}
}
