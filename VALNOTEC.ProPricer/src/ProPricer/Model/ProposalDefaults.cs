/*
 * Holds one workspace's proposal default settings and exposes each setting as a property backed by
 * a shared, singleton property descriptor. Each descriptor declares the setting's rules, such as
 * the required flag, range, precision, read-only condition or cross-checks, and reads and writes a
 * field of the entity's data buffer. Initialize binds the workspace and manager, takes the
 * workspace id as its own, creates the text field collection, and then pulls both the Master and
 * Detail1 data sections. UpdateContent copies a DTO into the buffer and resolves stored ids to
 * library objects, and PushContent writes the buffer back into a DTO. Edits are detected by
 * comparing the buffer with the edit context's original buffer and by watching child collection
 * events.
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
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using DataObjects = VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Entity holding the defaults of a single workspace. Its parent is the workspace, it has no
	/// parent collection, and its id is the workspace id. Scalar settings and text fields travel in
	/// the Master data section, and autogroups travel in Detail1.
	/// </summary>
	[BMRedirectParent]
	[BMSingleton]
	[BODescriptorType(typeof(Descriptor))]
	public sealed class ProposalDefaults : BusinessEntity<DataObjects::ProposalDefaultsData, ProposalDefaultsDataBuffer, ProposalDefaultsEditContext>, IParentContent, INotifyChanged
	{
		/// <summary>
		/// Set in Initialize and used to resolve the three-point estimate, workflow role, workflow
		/// step and summary field definition collections each time those properties are read.
		/// </summary>
		private ProposalDefaultsManager manager;

		/// <summary>
		/// Owning workspace, set in Initialize and returned by Parent, ParentEntity and
		/// GetParentObject. UpdateContent resolves the material cost rule set through it, so it
		/// must be set before any content is pulled.
		/// </summary>
		private Workspace parent;

		/// <summary>
		/// Created on the first Detail1 load and refreshed on later ones by InitializeOrUpdate.
		/// Released in DisposeChildContent.
		/// </summary>
		private DefaultAutogroupCollection autogroups;

		/// <summary>
		/// Created in Initialize before the first pull, because the Master branch of UpdateContent
		/// writes into it. Edits to it are recorded through SetTextFieldsModified rather than
		/// through a data flag.
		/// </summary>
		private ProposalTextFieldDefinitionCollection textFields;

		internal DefaultThreePointEstimateCollection threePointEstimates;

		internal DefaultWorkflowRoleCollection workflowRoles;

		internal DefaultWorkflowStepCollection workflowSteps;

		internal DefaultSummaryFieldDefinitionCollection summaryFieldDefinitions;

		/// <summary>
		/// Names the data sections this entity uses. The private constructor leaves it as a holder
		/// of constants only.
		/// </summary>
		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			/// <summary>
			/// Detail1 carries the autogroup collection, as UpdateContent and PushContent show.
			/// </summary>
			internal const CoreDataFlags Autogroups = CoreDataFlags.Detail1;

			/// <summary>
			/// Same combination as SupportedDataFlags and the flags Initialize pulls.
			/// </summary>
			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail1;

			private DataFlags()
			{
			}
		}

		/// <summary>
		/// Maps a property id to the shared descriptor of that setting, so code that holds only an
		/// id reaches the same rules and buffer field as the typed properties.
		/// </summary>
		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Checks run in order and the first matching id wins. Any id not listed here is
			/// answered by the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.ResourceDecimals)
				{
					return ResourceDecimalsProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.ScheduledRateDecimals)
				{
					return ScheduledRateDecimalsProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.FormulaDifferenceValidation)
				{
					return FormulaDifferenceValidationProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.ContractType)
				{
					return ContractTypeProperty.GetDescriptor();
				}
				// The ProfitType id leads to a descriptor that stores its value in the buffer's
				// FeeBase field.
				if (propertyId == PropertyIds.ProfitType)
				{
					return ProfitTypeProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.TaskIdLabel)
				{
					return TaskIdLabelProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.TaskIdType)
				{
					return TaskIdTypeProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.TaskIdSortType)
				{
					return TaskIdSortTypeProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.TaskIdMaxLength)
				{
					return TaskIdMaxLengthProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.ResourceIdType)
				{
					return ResourceIdTypeProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.EnableActivities)
				{
					return EnableActivitiesProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.ApplyTaskSecurity)
				{
					return ApplyTaskSecurityProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.ActivitiesLimitToLabor)
				{
					return ActivitiesLimitToLaborProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.FormulaDifferenceValidation)
				{
					return FormulaDifferenceValidationProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.EnableProcessLog)
				{
					return EnableProcessLogProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.EnableProcessLogCopy)
				{
					return EnableProcessLogCopyProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.LaborResDisplay)
				{
					return LaborResDisplayProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.Curve)
				{
					return CurveProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.AutoProtectTripEdits)
				{
					return AutoProtectTripEditsProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.PeoplePerCar)
				{
					return PeoplePerCarProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.MiscQtyFormula)
				{
					return MiscQtyFormulaProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.PerDiemSingleDay)
				{
					return PerDiemSingleDayProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.PerDiemFirstDay)
				{
					return PerDiemFirstDayProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.PerDiemLastDay)
				{
					return PerDiemLastDayProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.EnableThreePointEstimate)
				{
					return EnableThreePointEstimateProperty.GetDescriptor();
				}
				// The estimate factor ids are named BestCaseFactor and WorstCaseFactor, while
				// their descriptors carry a TPE prefix.
				if (propertyId == PropertyIds.BestCaseFactor)
				{
					return TPEBestCaseFactorProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.WorstCaseFactor)
				{
					return TPEWorstCaseFactorProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.CerTable)
				{
					return CerTableProperty.GetDescriptor();
				}
				if (propertyId == PropertyIds.MaterialCostRuleSet)
				{
					return MaterialCostRuleSetProperty.GetDescriptor();
				}
				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Shared by every instance and returned by GetValidationRules. The only rule is that
		/// TaskIdLabel is required, matching that descriptor's CoreIsRequired.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[1]
		{
			new BORequiredPropertyRule(TaskIdLabelProperty.GetDescriptor())
		};

		/// <summary>
		/// Like every setting property below, reads and writes go through the shared descriptor
		/// instead of touching the buffer. Access by name and by property id therefore meet the
		/// same field and the same declared rules, here a required value from 0 to 12.
		/// </summary>
		public byte ResourceDecimals
		{
			get
			{
				return ResourceDecimalsProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				ResourceDecimalsProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Nullable setting, where null means no value is stored. Its descriptor converts between
		/// null and an empty property value and declares a range of 0 to 6.
		/// </summary>
		public byte? ScheduledRateDecimals
		{
			get
			{
				return ScheduledRateDecimalsProperty.GetDescriptor().GetNullableValue(this);
			}
			set
			{
				ScheduledRateDecimalsProperty.GetDescriptor().SetNullableValue(this, value);
			}
		}

		public ContractType ContractType
		{
			get
			{
				return ContractTypeProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				ContractTypeProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Backed by the buffer and DTO field named FeeBase, not by a field named ProfitType.
		/// </summary>
		public ProfitType ProfitType
		{
			get
			{
				return ProfitTypeProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				ProfitTypeProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Required and at most 20 characters long. Its descriptor also rejects a label that
		/// matches an existing summary field definition.
		/// </summary>
		public string TaskIdLabel
		{
			get
			{
				return TaskIdLabelProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TaskIdLabelProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Setting this through the descriptor also resets TaskIdSortType to Numeric and
		/// TaskIdMaxLength to 255.
		/// </summary>
		public NameType TaskIdType
		{
			get
			{
				return TaskIdTypeProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TaskIdTypeProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Read-only unless TaskIdType is a text type.
		/// </summary>
		public SummaryFieldSortType TaskIdSortType
		{
			get
			{
				return TaskIdSortTypeProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TaskIdSortTypeProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Range 1 to 255, and read-only unless TaskIdType is a text type.
		/// </summary>
		public byte TaskIdMaxLength
		{
			get
			{
				return TaskIdMaxLengthProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TaskIdMaxLengthProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public NameType ResourceIdType
		{
			get
			{
				return ResourceIdTypeProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				ResourceIdTypeProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Controls whether ActivitiesLimitToLabor can be edited.
		/// </summary>
		public bool EnableActivities
		{
			get
			{
				return EnableActivitiesProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				EnableActivitiesProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Read-only while EnableActivities is false. The stored value is kept while it is
		/// read-only.
		/// </summary>
		public bool ActivitiesLimitToLabor
		{
			get
			{
				return ActivitiesLimitToLaborProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				ActivitiesLimitToLaborProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public bool ApplyTaskSecurity
		{
			get
			{
				return ApplyTaskSecurityProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				ApplyTaskSecurityProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public FormulaDifferenceValidation FormulaDifferenceValidation
		{
			get
			{
				return FormulaDifferenceValidationProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				FormulaDifferenceValidationProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public bool AutoProtectTripEdits
		{
			get
			{
				return AutoProtectTripEditsProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				AutoProtectTripEditsProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Required, from 1 to 5 inclusive.
		/// </summary>
		public byte PeoplePerCar
		{
			get
			{
				return PeoplePerCarProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				PeoplePerCarProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public TravelMiscQtyFormula MiscQtyFormula
		{
			get
			{
				return MiscQtyFormulaProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				MiscQtyFormulaProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Each per-diem setting ranges from 0 to 1 inclusive with 4 decimals, for example 0.75.
		/// </summary>
		public double PerDiemSingleDay
		{
			get
			{
				return PerDiemSingleDayProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				PerDiemSingleDayProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double PerDiemFirstDay
		{
			get
			{
				return PerDiemFirstDayProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				PerDiemFirstDayProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double PerDiemLastDay
		{
			get
			{
				return PerDiemLastDayProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				PerDiemLastDayProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public bool EnableThreePointEstimate
		{
			get
			{
				return EnableThreePointEstimateProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				EnableThreePointEstimateProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Accepts values above 0 up to and including 1, so 0 is out of range and 1 is in range.
		/// </summary>
		public double TPEBestCaseFactor
		{
			get
			{
				return TPEBestCaseFactorProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TPEBestCaseFactorProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Accepts values from 1 to 999 inclusive.
		/// </summary>
		public double TPEWorstCaseFactor
		{
			get
			{
				return TPEWorstCaseFactorProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				TPEWorstCaseFactorProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Changing this is checked against the resource groups used by the autogroups. See
		/// CerTableProperty.EnsureValidValue.
		/// </summary>
		public CerTable CerTable
		{
			get
			{
				return CerTableProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				CerTableProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public bool EnableProcessLog
		{
			get
			{
				return EnableProcessLogProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				EnableProcessLogProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Reads as false whenever EnableProcessLog is off, even if true is stored.
		/// </summary>
		public bool EnableProcessLogCopy
		{
			get
			{
				return EnableProcessLogCopyProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				EnableProcessLogCopyProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public LaborResDisplay LaborResDisplay
		{
			get
			{
				return LaborResDisplayProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				LaborResDisplayProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Null and the library's default spread curve are kept apart when saved. See PushContent
		/// and UpdateContent.
		/// </summary>
		public Curve Curve
		{
			get
			{
				return CurveProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				CurveProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Resolved from the parent workspace's MaterialCostRuleSets when content is loaded.
		/// </summary>
		public MaterialCostRuleSet MaterialCostRuleSet
		{
			get
			{
				return MaterialCostRuleSetProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				MaterialCostRuleSetProperty.GetDescriptor().SetValue(this, value);
			}
		}

		/// <summary>
		/// Unlike TextFields, this getter enters the synchronization scope and checks accessibility
		/// before handing out the collection.
		/// </summary>
		public DefaultAutogroupCollection Autogroups
		{
			get
			{
				// The using block closes the scope even if EnsureIsAccessible throws.
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return autogroups;
				}
			}
		}

		/// <summary>
		/// Returned directly, without a synchronization scope or an accessibility check.
		/// </summary>
		public ProposalTextFieldDefinitionCollection TextFields => textFields;

		/// <summary>
		/// Resolved through the manager on every read. DebuggerBrowsable Never keeps debugger
		/// windows from evaluating these getters, and so from triggering the resolution.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DefaultThreePointEstimateCollection ThreePointEstimates => manager.ThreePointEstimate.ResolveCollection(this);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DefaultWorkflowRoleCollection WorkflowRoles => manager.WorkflowRole.ResolveCollection(this);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DefaultWorkflowStepCollection WorkflowSteps => manager.WorkflowStep.ResolveCollection(this);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		public DefaultSummaryFieldDefinitionCollection SummaryFieldDefinitions => manager.SummaryFieldDefinition.ResolveCollection(this);

		/// <summary>
		/// Same reference as ParentEntity and GetParentObject.
		/// </summary>
		public Workspace Parent => parent;

		/// <summary>
		/// Typed as Null and always null, matching GetParentCollection, because the defaults are
		/// not a member of any collection.
		/// </summary>
		public Null ParentCollection => null;

		internal Workspace ParentEntity => parent;

		/// <summary>
		/// A new instance is unusable until Initialize binds its workspace and manager.
		/// </summary>
		private ProposalDefaults()
		{
		}

		/// <summary>
		/// Order matters here. Parent and manager come first because content loading resolves
		/// through Parent. The id is copied from the workspace before PullContent uses Id to fetch
		/// this workspace's record. Text fields exist before the pull fills them.
		/// </summary>
		internal void Initialize(Workspace parent, ProposalDefaultsManager manager)
		{
			this.parent = parent;
			this.manager = manager;
			OnPreInitialize();
			// One defaults record per workspace, sharing its id. GetLockKey later casts this value
			// to Guid.
			id = parent.Id;
			ChildEntity<ProposalDefaults, ProposalTextFieldDefinitionCollection, ProposalTextFieldDefinition, ProposalTextFieldDefinitionData, ProposalTextFieldDefinitionDataBuffer, BOEditContext<ProposalTextFieldDefinitionDataBuffer>>.BMCollection.Initialize(ref textFields, this);
			// Both sections are requested, so the autogroups collection exists once Initialize
			// returns.
			Initialize(PullContent(CoreDataFlags.Master | CoreDataFlags.Detail1));
		}

		/// <summary>
		/// Returns the descriptor registered for this type, which is the nested Descriptor named in
		/// the class attribute.
		/// </summary>
		public static BODescriptor GetDescriptor()
		{
			return BODescriptor.GetDescriptor<ProposalDefaults>();
		}

		protected override BODescriptor GetComponentDescriptor()
		{
			return GetDescriptor();
		}

		protected sealed override CoreObject GetParentObject()
		{
			return parent;
		}

		protected sealed override CoreCollection GetParentCollection()
		{
			return null;
		}

		/// <summary>
		/// Builds an update keyed by this entity's id, which is the workspace id, carrying the
		/// given DTO.
		/// </summary>
		internal sealed override Modification GetUpdateCommand(DataObjects::ProposalDefaultsData data)
		{
			return Modification.UpdateEntity<ProposalDefaults, DataObjects::ProposalDefaultsData>(Id, data);
		}

		/// <summary>
		/// Fetches the DTO for this id. The flags select which sections are filled.
		/// </summary>
		protected sealed override DataObjects::ProposalDefaultsData PullContent(CoreDataFlags flags)
		{
			return DataManager.GetEntityData<ProposalDefaults, DataObjects::ProposalDefaultsData>(Id, flags);
		}

		/// <summary>
		/// Master covers the scalar settings and text fields, and Detail1 covers the autogroups.
		/// </summary>
		internal override CoreDataFlags SupportedDataFlags => CoreDataFlags.Master | CoreDataFlags.Detail1;

		/// <summary>
		/// Edits to the defaults take a lock. See GetLockKey.
		/// </summary>
		protected sealed override bool IsLockable()
		{
			return true;
		}

		/// <summary>
		/// The key carries the workspace id and no section id, so a single lock covers the whole
		/// set of defaults.
		/// </summary>
		protected sealed override LockKey GetLockKey()
		{
			// Throws an invalid cast if id does not hold a Guid.
			Guid modelId = (Guid)id;
			Guid? modelSectionId = default(Guid?);
			return LockKey.Create<ProposalDefaults>(modelId, modelSectionId);
		}

		/// <summary>
		/// Nothing is seeded for a new instance. Values come from the pulled content.
		/// </summary>
		protected override void OnInitializeNew()
		{
		}

		/// <summary>
		/// Each section is copied only when the source carries its flag. A DTO with only Detail1
		/// leaves every scalar setting and the text fields untouched.
		/// </summary>
		protected override void UpdateContent(DataObjects::ProposalDefaultsData source)
		{
			if (source.dataFlags[CoreDataFlags.Master])
			{
				dataBuffer.ResourceDecimals = source.ResourceDecimals;
				dataBuffer.ScheduledRateDecimals = source.ScheduledRateDecimals;
				dataBuffer.ContractType = source.ContractType;
				dataBuffer.FeeBase = source.FeeBase;
				dataBuffer.TaskIdLabel = source.TaskIdLabel;
				dataBuffer.TaskIdType = source.TaskIdType;
				dataBuffer.TaskIdSortType = source.TaskIdSortType;
				dataBuffer.TaskIdMaxLength = source.TaskIdMaxLength;
				dataBuffer.ResourceIdType = source.ResourceIdType;
				dataBuffer.EnableActivities = source.EnableActivities;
				dataBuffer.ActivitiesLimitToLabor = source.ActivitiesLimitToLabor;
				dataBuffer.ApplyTaskSecurity = source.ApplyTaskSecurity;
				// Null id gives no rule set. Otherwise the id is resolved against the parent
				// workspace's collection.
				dataBuffer.MaterialCostRuleSet = (source.MaterialCostRuleSetId.HasValue ? Parent.MaterialCostRuleSets.Resolve(source.MaterialCostRuleSetId.Value) : null);
				dataBuffer.FormulaDifferenceValidation = source.FormulaDifferenceValidation;
				dataBuffer.AutoProtectTripEdits = source.AutoProtectTripEdits;
				dataBuffer.PeoplePerCar = source.PeoplePerCar;
				dataBuffer.MiscQtyFormula = source.MiscQtyFormula;
				dataBuffer.PerDiemSingleDay = source.PerDiemSingleDay;
				dataBuffer.PerDiemFirstDay = source.PerDiemFirstDay;
				dataBuffer.PerDiemLastDay = source.PerDiemLastDay;
				dataBuffer.EnableThreePointEstimate = source.EnableThreePointEstimate;
				dataBuffer.TPEBestCaseFactor = source.TPEBestCaseFactor;
				dataBuffer.TPEWorstCaseFactor = source.TPEWorstCaseFactor;
				// Null id gives no table. Otherwise the id is resolved in the global library of
				// ParentWorkspace.
				dataBuffer.CerTable = (source.CerTableId.HasValue ? ParentWorkspace.GlobalLibrary.CerTables.Resolve(source.CerTableId.Value) : null);
				dataBuffer.EnableProcessLog = source.EnableProcessLog;
				dataBuffer.EnableProcessLogCopy = source.EnableProcessLogCopy;
				dataBuffer.LaborResDisplay = source.LaborResDisplay;
				// Three cases. With a CurveId, that curve is resolved. Without one,
				// IgnoreDefaultCurve true gives null. Otherwise the library's default spread curve
				// is used. A record with no CurveId and IgnoreDefaultCurve false therefore loads
				// as the default spread curve.
				dataBuffer.Curve = (source.CurveId.HasValue ? ParentWorkspace.GlobalLibrary.Curves.Resolve(source.CurveId.Value) : (source.IgnoreDefaultCurve ? null : ParentWorkspace.GlobalLibrary.Curves.DefaultSpreadCurve));
				// Text fields travel with the Master section and are refreshed together with the
				// scalar settings.
				textFields.UpdateContent(source.GetTextFieldsContent());
			}
			if (source.dataFlags[CoreDataFlags.Detail1])
			{
				// Creates the autogroup collection on the first load and updates it in place on
				// later ones.
				ChildEntity<ProposalDefaults, DefaultAutogroupCollection, DefaultAutogroup, DefaultAutogroupData, DefaultAutogroupDataBuffer, BOEditContext<DefaultAutogroupDataBuffer>>.BMCollection.InitializeOrUpdate(ref autogroups, this, source.Autogroups);
			}
		}

		/// <summary>
		/// Mirror of UpdateContent. Each section is written only when the target DTO asks for it
		/// through its flags.
		/// </summary>
		protected override void PushContent(DataObjects::ProposalDefaultsData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.ResourceDecimals = dataBuffer.ResourceDecimals;
				target.ScheduledRateDecimals = dataBuffer.ScheduledRateDecimals;
				target.ContractType = dataBuffer.ContractType;
				target.FeeBase = dataBuffer.FeeBase;
				target.TaskIdLabel = dataBuffer.TaskIdLabel;
				target.TaskIdType = dataBuffer.TaskIdType;
				target.TaskIdSortType = dataBuffer.TaskIdSortType;
				target.TaskIdMaxLength = dataBuffer.TaskIdMaxLength;
				target.ResourceIdType = dataBuffer.ResourceIdType;
				target.EnableActivities = dataBuffer.EnableActivities;
				target.ActivitiesLimitToLabor = dataBuffer.ActivitiesLimitToLabor;
				target.ApplyTaskSecurity = dataBuffer.ApplyTaskSecurity;
				// The id is written only when a rule set is present. A null buffer value leaves
				// the target's id as it was.
				if (dataBuffer.MaterialCostRuleSet != null)
				{
					target.MaterialCostRuleSetId = dataBuffer.MaterialCostRuleSet.Id;
				}
				target.FormulaDifferenceValidation = dataBuffer.FormulaDifferenceValidation;
				target.AutoProtectTripEdits = dataBuffer.AutoProtectTripEdits;
				target.PeoplePerCar = dataBuffer.PeoplePerCar;
				target.MiscQtyFormula = dataBuffer.MiscQtyFormula;
				target.PerDiemSingleDay = dataBuffer.PerDiemSingleDay;
				target.PerDiemFirstDay = dataBuffer.PerDiemFirstDay;
				target.PerDiemLastDay = dataBuffer.PerDiemLastDay;
				target.EnableThreePointEstimate = dataBuffer.EnableThreePointEstimate;
				target.TPEBestCaseFactor = dataBuffer.TPEBestCaseFactor;
				target.TPEWorstCaseFactor = dataBuffer.TPEWorstCaseFactor;
				if (dataBuffer.CerTable != null)
				{
					target.CerTableId = dataBuffer.CerTable.Id;
				}
				target.EnableProcessLog = dataBuffer.EnableProcessLog;
				target.EnableProcessLogCopy = dataBuffer.EnableProcessLogCopy;
				target.LaborResDisplay = dataBuffer.LaborResDisplay;
				// Curve encoding that UpdateContent reverses. Null sets IgnoreDefaultCurve. The
				// default spread curve writes nothing, so it loads back as the default. Any other
				// curve writes its id.
				if (dataBuffer.Curve == null)
				{
					target.IgnoreDefaultCurve = true;
				}
				else if (!dataBuffer.Curve.IsDefaultSpreadCurve())
				{
					target.CurveId = dataBuffer.Curve.Id;
				}
				// Text fields are saved with the Master section, matching how they are loaded.
				target.SetTextFieldsContent(textFields.GetContent());
			}
			if (target.dataFlags[CoreDataFlags.Detail1])
			{
				// Autogroups are written only for the Detail1 section.
				target.Autogroups = autogroups.GetContent();
			}
		}

		/// <summary>
		/// Field-by-field comparison of the Master settings in two buffers. Enums, numbers and
		/// strings compare by value, and library objects such as the CER table, curve and rule set
		/// compare with ==. Text fields are not part of this and are tracked separately through the
		/// edit context.
		/// </summary>
		private static bool MasterDataEquals(ProposalDefaultsDataBuffer x, ProposalDefaultsDataBuffer y)
		{
			if (x.ResourceDecimals == y.ResourceDecimals)
			{
				// The byte? values are lifted to int? so that both value and presence can be
				// compared. For example, null against 0 gives equal GetValueOrDefault results but
				// different HasValue, so the buffers differ.
				int? xScheduledRateDecimals = x.ScheduledRateDecimals;
				int? yScheduledRateDecimals = y.ScheduledRateDecimals;
				// Doubles such as the per-diem values and estimate factors are compared with exact
				// ==.
				if (xScheduledRateDecimals.GetValueOrDefault() == yScheduledRateDecimals.GetValueOrDefault() && xScheduledRateDecimals.HasValue == yScheduledRateDecimals.HasValue && x.ContractType == y.ContractType && x.FeeBase == y.FeeBase && x.TaskIdLabel == y.TaskIdLabel && x.TaskIdType == y.TaskIdType && x.TaskIdSortType == y.TaskIdSortType && x.TaskIdMaxLength == y.TaskIdMaxLength && x.ResourceIdType == y.ResourceIdType && x.EnableActivities == y.EnableActivities && x.ActivitiesLimitToLabor == y.ActivitiesLimitToLabor && x.ApplyTaskSecurity == y.ApplyTaskSecurity && x.MaterialCostRuleSet == y.MaterialCostRuleSet && x.FormulaDifferenceValidation == y.FormulaDifferenceValidation && x.AutoProtectTripEdits == y.AutoProtectTripEdits && x.PeoplePerCar == y.PeoplePerCar && x.MiscQtyFormula == y.MiscQtyFormula && x.PerDiemFirstDay == y.PerDiemFirstDay && x.PerDiemLastDay == y.PerDiemLastDay && x.PerDiemSingleDay == y.PerDiemSingleDay && x.EnableThreePointEstimate == y.EnableThreePointEstimate && x.TPEBestCaseFactor == y.TPEBestCaseFactor && x.TPEWorstCaseFactor == y.TPEWorstCaseFactor && x.CerTable == y.CerTable && x.EnableProcessLog == y.EnableProcessLog && x.EnableProcessLogCopy == y.EnableProcessLogCopy && x.LaborResDisplay == y.LaborResDisplay)
				{
					// The curve is compared last, and its result decides the outcome once every
					// other field matches.
					return x.Curve == y.Curve;
				}
			}
			return false;
		}

		/// <summary>
		/// The Master section counts as modified when any buffered setting differs from the
		/// original buffer or when a text field was edited.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer) || editContext.IsTextFieldsModified);
		}

		/// <summary>
		/// Autogroup edits flag Detail1 at once. Text field edits are recorded in the edit context
		/// and folded into the Master flag by UpdateModificationFlags. Edits from any other
		/// collection are ignored here.
		/// </summary>
		protected override void OnChildCollectionEdited(BusinessObjectCollection sender, BOCollectionEditEventArgs e)
		{
			if (sender == autogroups)
			{
				editContext.SetModificationFlags(CoreDataFlags.Detail1, value: true);
			}
			else if (sender == textFields)
			{
				editContext.SetTextFieldsModified();
			}
		}

		/// <summary>
		/// Releases both owned collections before the base cleanup runs.
		/// </summary>
		protected override void DisposeChildContent()
		{
			CoreComponent.Dispose(ref autogroups);
			CoreComponent.Dispose(ref textFields);
			base.DisposeChildContent();
		}

		public event EventHandler Changed;

		/// <summary>
		/// The base handling runs first, then subscribers are notified through SafeInvoke when at
		/// least one is attached.
		/// </summary>
		protected override void OnChanged()
		{
			base.OnChanged();
			if (Changed != null)
			{
				Changed.SafeInvoke(this);
			}
		}

		/// <summary>
		/// Returns the shared static array, so every instance carries the same rule.
		/// </summary>
		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		/// <summary>
		/// Required, from 0 to 12 inclusive. Every descriptor below follows the same pattern: a
		/// private constructor, one shared instance returned by GetDescriptor, and get and set
		/// overrides that read and write a single buffer field.
		/// </summary>
		public sealed class ResourceDecimalsProperty : BOIntegerPropertyDescriptor<ProposalDefaults, byte>
		{
			private static readonly ResourceDecimalsProperty sharedDescriptor = new ResourceDecimalsProperty();

			public static ResourceDecimalsProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ResourceDecimalsProperty()
				: base(PropertyIds.ResourceDecimals)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<byte> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.ResourceDecimals;
			}

			protected override ValueRange<byte> CoreGetRange(IComponentContext context)
			{
				return Range((byte)0, (byte)12, RangeBounds.Inclusive);
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<byte> value)
			{
				component.dataBuffer.ResourceDecimals = value.Value;
			}
		}

		/// <summary>
		/// Not required and ranging from 0 to 6. The buffer holds byte?, and ToPropertyValue and
		/// ToNullable convert between null and an empty property value in both directions.
		/// </summary>
		public sealed class ScheduledRateDecimalsProperty : BOIntegerPropertyDescriptor<ProposalDefaults, byte>
		{
			private static readonly ScheduledRateDecimalsProperty sharedDescriptor = new ScheduledRateDecimalsProperty();

			public static ScheduledRateDecimalsProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ScheduledRateDecimalsProperty()
				: base(PropertyIds.ScheduledRateDecimals)
			{
			}

			protected override ValueRange<byte> CoreGetRange(IComponentContext context)
			{
				return Range((byte)0, (byte)6, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<byte> CoreGetValue(ProposalDefaults component)
			{
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.ScheduledRateDecimals);
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<byte> value)
			{
				component.dataBuffer.ScheduledRateDecimals = BOPropertyValue.ToNullable(value);
			}
		}

		public sealed class ContractTypeProperty : BOEnumPropertyDescriptor<ProposalDefaults, ContractType>
		{
			private static readonly ContractTypeProperty sharedDescriptor = new ContractTypeProperty();

			public static ContractTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ContractTypeProperty()
				: base(PropertyIds.ContractType)
			{
			}

			protected override BOPropertyValue<ContractType> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.ContractType;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<ContractType> value)
			{
				component.dataBuffer.ContractType = value.Value;
			}
		}

		/// <summary>
		/// Reads and writes the buffer field named FeeBase.
		/// </summary>
		public sealed class ProfitTypeProperty : BOEnumPropertyDescriptor<ProposalDefaults, ProfitType>
		{
			private static readonly ProfitTypeProperty sharedDescriptor = new ProfitTypeProperty();

			public static ProfitTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ProfitTypeProperty()
				: base(PropertyIds.ProfitType)
			{
			}

			protected override BOPropertyValue<ProfitType> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.FeeBase;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<ProfitType> value)
			{
				component.dataBuffer.FeeBase = value.Value;
			}
		}

		/// <summary>
		/// Required, at most 20 characters, and unique against summary field definitions.
		/// </summary>
		public sealed class TaskIdLabelProperty : BOPlainTextPropertyDescriptor<ProposalDefaults>
		{
			private static readonly TaskIdLabelProperty sharedDescriptor = new TaskIdLabelProperty();

			public static TaskIdLabelProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TaskIdLabelProperty()
				: base(PropertyIds.TaskIdLabel)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override int CoreGetMaxLength(IComponentContext context)
			{
				return 20;
			}

			protected override BOPropertyValue<string> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.TaskIdLabel;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<string> value)
			{
				component.dataBuffer.TaskIdLabel = value.Value;
			}

			/// <summary>
			/// Base validation runs first. The label is then looked up with Find in the summary
			/// field definitions, which are resolved through the manager. A match raises a
			/// uniqueness error that names the conflicting definition.
			/// </summary>
			protected override void EnsureValidValue(ProposalDefaults component, BOPropertyValue<string> value)
			{
				base.EnsureValidValue(component, value);
				DefaultSummaryFieldDefinition existing = component.SummaryFieldDefinitions.Find(value.Value);
				if (existing != null)
				{
					string message = ExceptionMessage.Format((string)BOExceptionMessage.UniquenessViolated, existing.ComponentDescription);
					throw new BOPropertyValueException(component, this, (object)value, message, null, false);
				}
			}
		}

		/// <summary>
		/// Enum descriptor for the task id type that excludes the default value and the None type.
		/// </summary>
		public sealed class TaskIdTypeProperty : BOEnumPropertyDescriptor<ProposalDefaults, NameType>
		{
			private static readonly TaskIdTypeProperty sharedDescriptor = new TaskIdTypeProperty();

			public static TaskIdTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TaskIdTypeProperty()
				: base(PropertyIds.TaskIdType)
			{
			}

			protected override bool IsDefined(NameType value)
			{
				// The enum's default value counts as undefined, on top of the base check.
				return value != default(NameType) && base.IsDefined(value);
			}

			protected override bool CoreSupports(NameType value)
			{
				// Values for which IsNone is true are not offered.
				return !value.IsNone();
			}

			protected override BOPropertyValue<NameType> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.TaskIdType;
			}

			/// <summary>
			/// Choosing a type also resets the dependent settings in the buffer directly. For
			/// example, any new type leaves the sort type at Numeric and the max length at 255, and
			/// the user can edit both afterwards if the type is a text type.
			/// </summary>
			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<NameType> value)
			{
				component.dataBuffer.TaskIdType = value.Value;
				component.dataBuffer.TaskIdSortType = SummaryFieldSortType.Numeric;
				component.dataBuffer.TaskIdMaxLength = 255;
			}
		}

		/// <summary>
		/// Editable only for text task id types. An empty value is replaced by the enum's default.
		/// </summary>
		public sealed class TaskIdSortTypeProperty : BOEnumPropertyDescriptor<ProposalDefaults, SummaryFieldSortType>
		{
			private static readonly TaskIdSortTypeProperty sharedDescriptor = new TaskIdSortTypeProperty();

			public static TaskIdSortTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TaskIdSortTypeProperty()
				: base(PropertyIds.TaskIdSortType)
			{
			}

			/// <summary>
			/// The context-level answer is dynamic, and the component overload below decides for
			/// each instance.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(false);
			}

			/// <summary>
			/// Read-only whenever TaskIdType is not a text type.
			/// </summary>
			protected override bool CoreIsReadOnly(ProposalDefaults component)
			{
				return !component.dataBuffer.TaskIdType.IsText();
			}

			protected override SummaryFieldSortType? CoreGetEmptySubstitute()
			{
				return default(SummaryFieldSortType);
			}

			protected override BOPropertyValue<SummaryFieldSortType> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.TaskIdSortType;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<SummaryFieldSortType> value)
			{
				component.dataBuffer.TaskIdSortType = value.Value;
			}
		}

		/// <summary>
		/// Required, from 1 to 255 inclusive, and editable only for text task id types.
		/// </summary>
		public sealed class TaskIdMaxLengthProperty : BOIntegerPropertyDescriptor<ProposalDefaults, byte>
		{
			private static readonly TaskIdMaxLengthProperty sharedDescriptor = new TaskIdMaxLengthProperty();

			public static TaskIdMaxLengthProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TaskIdMaxLengthProperty()
				: base(PropertyIds.TaskIdMaxLength)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsReadOnly(ProposalDefaults component)
			{
				return !component.dataBuffer.TaskIdType.IsText();
			}

			protected override ValueRange<byte> CoreGetRange(IComponentContext context)
			{
				return Range((byte)1, (byte)255, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<byte> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.TaskIdMaxLength;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<byte> value)
			{
				component.dataBuffer.TaskIdMaxLength = value.Value;
			}
		}

		/// <summary>
		/// Enum descriptor with no extra restriction beyond the base enum checks.
		/// </summary>
		public sealed class ResourceIdTypeProperty : BOEnumPropertyDescriptor<ProposalDefaults, NameType>
		{
			private static readonly ResourceIdTypeProperty sharedDescriptor = new ResourceIdTypeProperty();

			public static ResourceIdTypeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ResourceIdTypeProperty()
				: base(PropertyIds.ResourceIdType)
			{
			}

			protected override BOPropertyValue<NameType> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.ResourceIdType;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<NameType> value)
			{
				component.dataBuffer.ResourceIdType = value.Value;
			}
		}

		public sealed class EnableActivitiesProperty : BOBooleanPropertyDescriptor<ProposalDefaults>
		{
			private static readonly EnableActivitiesProperty sharedDescriptor = new EnableActivitiesProperty();

			public static EnableActivitiesProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private EnableActivitiesProperty()
				: base(PropertyIds.EnableActivities)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.EnableActivities;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.EnableActivities = value.Value;
			}
		}

		/// <summary>
		/// Becomes read-only when activities are disabled. The stored value stays as it is.
		/// </summary>
		public sealed class ActivitiesLimitToLaborProperty : BOBooleanPropertyDescriptor<ProposalDefaults>
		{
			private static readonly ActivitiesLimitToLaborProperty sharedDescriptor = new ActivitiesLimitToLaborProperty();

			public static ActivitiesLimitToLaborProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ActivitiesLimitToLaborProperty()
				: base(PropertyIds.ActivitiesLimitToLabor)
			{
			}

			/// <summary>
			/// The context-level answer is dynamic, and the component overload below decides for
			/// each instance.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ProposalDefaults component)
			{
				return !component.dataBuffer.EnableActivities;
			}

			protected override BOPropertyValue<bool> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.ActivitiesLimitToLabor;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.ActivitiesLimitToLabor = value.Value;
			}
		}

		public sealed class ApplyTaskSecurityProperty : BOBooleanPropertyDescriptor<ProposalDefaults>
		{
			private static readonly ApplyTaskSecurityProperty sharedDescriptor = new ApplyTaskSecurityProperty();

			public static ApplyTaskSecurityProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ApplyTaskSecurityProperty()
				: base(PropertyIds.ApplyTaskSecurity)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.ApplyTaskSecurity;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.ApplyTaskSecurity = value.Value;
			}
		}

		public sealed class FormulaDifferenceValidationProperty : BOEnumPropertyDescriptor<ProposalDefaults, FormulaDifferenceValidation>
		{
			private static readonly FormulaDifferenceValidationProperty sharedDescriptor = new FormulaDifferenceValidationProperty();

			public static FormulaDifferenceValidationProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private FormulaDifferenceValidationProperty()
				: base(PropertyIds.FormulaDifferenceValidation)
			{
			}

			protected override BOPropertyValue<FormulaDifferenceValidation> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.FormulaDifferenceValidation;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<FormulaDifferenceValidation> value)
			{
				component.dataBuffer.FormulaDifferenceValidation = value.Value;
			}
		}

		public sealed class AutoProtectTripEditsProperty : BOBooleanPropertyDescriptor<ProposalDefaults>
		{
			private static readonly AutoProtectTripEditsProperty sharedDescriptor = new AutoProtectTripEditsProperty();

			public static AutoProtectTripEditsProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private AutoProtectTripEditsProperty()
				: base(PropertyIds.AutoProtectTripEdits)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.AutoProtectTripEdits;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.AutoProtectTripEdits = value.Value;
			}
		}

		/// <summary>
		/// Required, from 1 to 5 inclusive.
		/// </summary>
		public sealed class PeoplePerCarProperty : BOIntegerPropertyDescriptor<ProposalDefaults, byte>
		{
			private static readonly PeoplePerCarProperty sharedDescriptor = new PeoplePerCarProperty();

			public static PeoplePerCarProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private PeoplePerCarProperty()
				: base(PropertyIds.PeoplePerCar)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override ValueRange<byte> CoreGetRange(IComponentContext context)
			{
				return Range((byte)1, (byte)5, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<byte> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.PeoplePerCar;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<byte> value)
			{
				component.dataBuffer.PeoplePerCar = value.Value;
			}
		}

		public sealed class MiscQtyFormulaProperty : BOEnumPropertyDescriptor<ProposalDefaults, TravelMiscQtyFormula>
		{
			private static readonly MiscQtyFormulaProperty sharedDescriptor = new MiscQtyFormulaProperty();

			public static MiscQtyFormulaProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private MiscQtyFormulaProperty()
				: base(PropertyIds.MiscQtyFormula)
			{
			}

			protected override BOPropertyValue<TravelMiscQtyFormula> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.MiscQtyFormula;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<TravelMiscQtyFormula> value)
			{
				component.dataBuffer.MiscQtyFormula = value.Value;
			}
		}

		/// <summary>
		/// From 0 to 1 inclusive with 4 decimals. The first-day and last-day descriptors below
		/// declare the same range and precision.
		/// </summary>
		public sealed class PerDiemSingleDayProperty : BODecimalPropertyDescriptor<ProposalDefaults>
		{
			private static readonly PerDiemSingleDayProperty sharedDescriptor = new PerDiemSingleDayProperty();

			public static PerDiemSingleDayProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private PerDiemSingleDayProperty()
				: base(PropertyIds.PerDiemSingleDay)
			{
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				return Range(0d, 1d, RangeBounds.Inclusive);
			}

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				return 4;
			}

			protected override BOPropertyValue<double> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.PerDiemSingleDay;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<double> value)
			{
				component.dataBuffer.PerDiemSingleDay = value.Value;
			}
		}

		public sealed class PerDiemFirstDayProperty : BODecimalPropertyDescriptor<ProposalDefaults>
		{
			private static readonly PerDiemFirstDayProperty sharedDescriptor = new PerDiemFirstDayProperty();

			public static PerDiemFirstDayProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private PerDiemFirstDayProperty()
				: base(PropertyIds.PerDiemFirstDay)
			{
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				return Range(0d, 1d, RangeBounds.Inclusive);
			}

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				return 4;
			}

			protected override BOPropertyValue<double> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.PerDiemFirstDay;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<double> value)
			{
				component.dataBuffer.PerDiemFirstDay = value.Value;
			}
		}

		public sealed class PerDiemLastDayProperty : BODecimalPropertyDescriptor<ProposalDefaults>
		{
			private static readonly PerDiemLastDayProperty sharedDescriptor = new PerDiemLastDayProperty();

			public static PerDiemLastDayProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private PerDiemLastDayProperty()
				: base(PropertyIds.PerDiemLastDay)
			{
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				return Range(0d, 1d, RangeBounds.Inclusive);
			}

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				return 4;
			}

			protected override BOPropertyValue<double> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.PerDiemLastDay;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<double> value)
			{
				component.dataBuffer.PerDiemLastDay = value.Value;
			}
		}

		public sealed class EnableThreePointEstimateProperty : BOBooleanPropertyDescriptor<ProposalDefaults>
		{
			private static readonly EnableThreePointEstimateProperty sharedDescriptor = new EnableThreePointEstimateProperty();

			public static EnableThreePointEstimateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private EnableThreePointEstimateProperty()
				: base(PropertyIds.EnableThreePointEstimate)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.EnableThreePointEstimate;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.EnableThreePointEstimate = value.Value;
			}
		}

		/// <summary>
		/// The range includes only its maximum, so the accepted values run from just above 0 up to
		/// 1.
		/// </summary>
		public sealed class TPEBestCaseFactorProperty : BOFactorPropertyDescriptor<ProposalDefaults>
		{
			private static readonly TPEBestCaseFactorProperty sharedDescriptor = new TPEBestCaseFactorProperty();

			public static TPEBestCaseFactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TPEBestCaseFactorProperty()
				: base(PropertyIds.BestCaseFactor)
			{
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				return Range(0d, 1d, RangeBounds.IncludeMax);
			}

			/// <summary>
			/// The stored double is converted with ToPropertyValue before being returned.
			/// </summary>
			protected override BOPropertyValue<double> CoreGetValue(ProposalDefaults component)
			{
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.TPEBestCaseFactor);
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<double> value)
			{
				component.dataBuffer.TPEBestCaseFactor = value.Value;
			}
		}

		/// <summary>
		/// From 1 to 999 inclusive.
		/// </summary>
		public sealed class TPEWorstCaseFactorProperty : BOFactorPropertyDescriptor<ProposalDefaults>
		{
			private static readonly TPEWorstCaseFactorProperty sharedDescriptor = new TPEWorstCaseFactorProperty();

			public static TPEWorstCaseFactorProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private TPEWorstCaseFactorProperty()
				: base(PropertyIds.WorstCaseFactor)
			{
			}

			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				return Range(1d, 999d, RangeBounds.Inclusive);
			}

			protected override BOPropertyValue<double> CoreGetValue(ProposalDefaults component)
			{
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.TPEWorstCaseFactor);
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<double> value)
			{
				component.dataBuffer.TPEWorstCaseFactor = value.Value;
			}
		}

		/// <summary>
		/// Reference to a CER table in the global library, with a check that the autogroups'
		/// resource groups stay covered.
		/// </summary>
		public sealed class CerTableProperty : BOReferencePropertyDescriptor<ProposalDefaults, CerTable>
		{
			private static readonly CerTableProperty sharedDescriptor = new CerTableProperty();

			[DebuggerStepThrough]
			public static CerTableProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private CerTableProperty()
				: base(PropertyIds.CerTable)
			{
			}

			/// <summary>
			/// This property's data is available under the Master flag.
			/// </summary>
			protected override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master;

			protected override BOPropertyValue<CerTable> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.CerTable;
			}

			/// <summary>
			/// Base validation runs first. When no table is currently set, any value is accepted.
			/// Clearing the table is refused if the autogroups reference a resource group. A
			/// replacement table must contain every autogroup's resource group. For example, if the
			/// autogroups use groups A and B and the new table's elements cover only A, the check
			/// for B throws.
			/// </summary>
			protected override void EnsureValidValue(ProposalDefaults component, BOPropertyValue<CerTable> value)
			{
				base.EnsureValidValue(component, value);
				if (component.dataBuffer.CerTable == null)
				{
					return;
				}
				CerTable newTable = value.Value;
				if (newTable == null)
				{
					// Only the first autogroup's resource group is looked at to decide whether any
					// are in use.
					if (GetUsedCers(component).FirstOrDefault() != null)
					{
						throw new BOPropertyException((IBOComponent)component, (IBOPropertyDescriptor)this, (string)BOPropertyExceptionMessage.DefaultCerTableCannotBeBlank);
					}
					return;
				}
				// The new table's groups are loaded lazily, on the first used group, so the table
				// is never opened when there are no autogroups.
				SetBuffer<ResourceGroup> availableGroups = default(SetBuffer<ResourceGroup>);
				bool loaded = false;
				foreach (ResourceGroup usedGroup in GetUsedCers(component))
				{
					if (!loaded)
					{
						newTable.Open();
						try
						{
							// Collects the resource group of each element of the new table into a
							// set, so that each membership test is a set lookup.
							availableGroups = Set.ToSetBuffer(((IEnumerable<CerTableElement>)newTable.Elements.items).Select(element => element.ResourceGroup));
							loaded = true;
						}
						finally
						{
							// The table is closed in finally, so it does not stay open if reading
							// its elements throws.
							newTable.Close();
						}
					}
					if (!availableGroups.Contains(usedGroup))
					{
						throw new BOPropertyException((IBOComponent)component, (IBOPropertyDescriptor)this, (string)BOPropertyExceptionMessage.DefaultCerTableNotEquivalent);
					}
				}
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<CerTable> value)
			{
				component.dataBuffer.CerTable = value.Value;
			}

			/// <summary>
			/// Goes through the Autogroups property, so it takes the synchronization scope and runs
			/// the accessibility check.
			/// </summary>
			private static IEnumerable<ResourceGroup> GetUsedCers(ProposalDefaults target)
			{
				return ((IEnumerable<DefaultAutogroup>)target.Autogroups.items).Select(item => item.ResourceGroup);
			}
		}

		public sealed class EnableProcessLogProperty : BOBooleanPropertyDescriptor<ProposalDefaults>
		{
			private static readonly EnableProcessLogProperty sharedDescriptor = new EnableProcessLogProperty();

			public static EnableProcessLogProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private EnableProcessLogProperty()
				: base(PropertyIds.EnableProcessLog)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.EnableProcessLog;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.EnableProcessLog = value.Value;
			}
		}

		/// <summary>
		/// Editable only while EnableProcessLog is on.
		/// </summary>
		public sealed class EnableProcessLogCopyProperty : BOBooleanPropertyDescriptor<ProposalDefaults>
		{
			private static readonly EnableProcessLogCopyProperty sharedDescriptor = new EnableProcessLogCopyProperty();

			public static EnableProcessLogCopyProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private EnableProcessLogCopyProperty()
				: base(PropertyIds.EnableProcessLogCopy)
			{
			}

			/// <summary>
			/// The context-level answer is dynamic, and the component overload below decides for
			/// each instance.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ProposalDefaults component)
			{
				return !component.dataBuffer.EnableProcessLog;
			}

			/// <summary>
			/// Reports the effective value. For example, with copy stored true and logging false
			/// this reads false, and turning logging back on reveals the stored true.
			/// </summary>
			protected override BOPropertyValue<bool> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.EnableProcessLogCopy && component.dataBuffer.EnableProcessLog;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.EnableProcessLogCopy = value.Value;
			}
		}

		/// <summary>
		/// Enum descriptor that never offers the enum's default value.
		/// </summary>
		public sealed class LaborResDisplayProperty : BOEnumPropertyDescriptor<ProposalDefaults, LaborResDisplay>
		{
			private static readonly LaborResDisplayProperty sharedDescriptor = new LaborResDisplayProperty();

			public static LaborResDisplayProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private LaborResDisplayProperty()
				: base(PropertyIds.LaborResDisplay)
			{
			}

			protected override BOPropertyValue<LaborResDisplay> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.LaborResDisplay;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<LaborResDisplay> value)
			{
				component.dataBuffer.LaborResDisplay = value.Value;
			}

			protected override bool CoreSupports(LaborResDisplay value)
			{
				return value != default(LaborResDisplay);
			}
		}

		/// <summary>
		/// Null is a valid value and is saved as IgnoreDefaultCurve, so it stays distinct from the
		/// default spread curve.
		/// </summary>
		public sealed class CurveProperty : BOReferencePropertyDescriptor<ProposalDefaults, Curve>
		{
			private static readonly CurveProperty sharedDescriptor = new CurveProperty();

			public static CurveProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private CurveProperty()
				: base(PropertyIds.Curve)
			{
			}

			protected override BOPropertyValue<Curve> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.Curve;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<Curve> value)
			{
				component.dataBuffer.Curve = value.Value;
			}
		}

		/// <summary>
		/// Loaded by resolving the stored id against the parent workspace's rule sets. Null means
		/// no rule set.
		/// </summary>
		public sealed class MaterialCostRuleSetProperty : BOReferencePropertyDescriptor<ProposalDefaults, MaterialCostRuleSet>
		{
			private static readonly MaterialCostRuleSetProperty sharedDescriptor = new MaterialCostRuleSetProperty();

			public static MaterialCostRuleSetProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private MaterialCostRuleSetProperty()
				: base(PropertyIds.MaterialCostRuleSet)
			{
			}

			protected override BOPropertyValue<MaterialCostRuleSet> CoreGetValue(ProposalDefaults component)
			{
				return component.dataBuffer.MaterialCostRuleSet;
			}

			protected override void CoreSetValue(ProposalDefaults component, BOPropertyValue<MaterialCostRuleSet> value)
			{
				component.dataBuffer.MaterialCostRuleSet = value.Value;
			}
		}
	}
}
