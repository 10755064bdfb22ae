/*
 * Defines the manager tree for a Proposal and the data it owns. ProposalEntityManager is the root:
 * each of its properties passes a backing field by reference to GetSubManager and returns the
 * result. It also keeps a set of IProposalChangeListener objects that OnProposalChanged notifies.
 * The nested managers below each bind one slot of their parent object, either a single item
 * through a ref-returning GetItemRef or a collection through a
 * GetCollectionValue/SetCollectionValue pair. Rate cards form a three-level chain (element,
 * period, base) that is loaded in one BOLoadContext. The resource info map, Section B and summary
 * field map managers hand preloaded data to InitializeItem through a short-lived Loader, which is
 * set before ResolveItem runs and cleared after.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	/// <summary>
	/// Root manager for Proposal. Sub-managers for the proposal's parts are reached through the
	/// properties below, and no getter here assigns its backing field itself.
	/// </summary>
	internal sealed class ProposalEntityManager : BORootManager<Proposal>
	{
		#region Managers

		private ProposalCoverSheetInfoManager coverSheetInfoManager;

		/// <summary>
		/// The field is passed by ref, so GetSubManager can assign it, and the getter returns
		/// whatever GetSubManager returns. The same pattern repeats for each property in this
		/// region.
		/// </summary>
		internal ProposalCoverSheetInfoManager CoverSheetInfo
		{
			get { return GetSubManager(ref coverSheetInfoManager); }
		}

		private ProposalFWPFormInfoManager fWPFormInfo;

		/// <summary>
		/// Hides the property from debugger variable windows, so inspecting the manager in a
		/// debugger does not evaluate the getter and call GetSubManager.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ProposalFWPFormInfoManager FWPFormInfo
		{
			get { return GetSubManager(ref fWPFormInfo); }
		}

		private ProposalDOEForm4620InfoManager dOEForm4620Info;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ProposalDOEForm4620InfoManager DOEForm4620Info
		{
			get { return GetSubManager(ref dOEForm4620Info); }
		}

		/// <summary>
		/// Unlike most backing fields here, this one is internal. Other code in the assembly can
		/// read it directly, without going through GetSubManager, and may find it still null if
		/// nothing has assigned it.
		/// </summary>
		internal LaborCategoryManager laborCategoryManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal LaborCategoryManager LaborCategory
		{
			get { return GetSubManager(ref laborCategoryManager); }
		}

		private MSProjectMappingManager msProjectMappingManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MSProjectMappingManager MSProjectMapping
		{
			get { return GetSubManager(ref msProjectMappingManager); ; }
		}

		private ProcessLogEntryManager processLogEntryManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ProcessLogEntryManager ProcessLog
		{
			get { return GetSubManager(ref processLogEntryManager); }
		}

		internal RateCardElementManager rateCardElementManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RateCardElementManager RateCardElement
		{
			get { return GetSubManager(ref rateCardElementManager); }
		}

		private ResourceInfoMapManager resourceInfoMapManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ResourceInfoMapManager ResourceInfoMap
		{
			get { return GetSubManager(ref resourceInfoMapManager); }
		}

		private SectionBInfoManager sectionBInfoManager;

		internal SectionBInfoManager SectionBInfo
		{
			get { return GetSubManager(ref sectionBInfoManager); }
		}

		private SummaryFieldMapManager summaryFieldMapManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SummaryFieldMapManager SummaryFieldMap
		{
			get { return GetSubManager(ref summaryFieldMapManager); }
		}

		internal SummaryFieldTextInfoManager summaryFieldTextInfo;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SummaryFieldTextInfoManager SummaryFieldTextInfo
		{
			get { return GetSubManager(ref summaryFieldTextInfo); }
		}

		private ThreePointEstimateManager threePointEstimateManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ThreePointEstimateManager ThreePointEstimate
		{
			get { return GetSubManager(ref threePointEstimateManager); }
		}

		private TaskLinkManager taskLinkManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TaskLinkManager TaskLink
		{
			get { return GetSubManager(ref taskLinkManager); ; }
		}

		private WorkflowRoleManager workflowRoleManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal WorkflowRoleManager WorkflowRole
		{
			get { return GetSubManager(ref workflowRoleManager); }
		}

		private RiskAssessmentsManager riskAssessmentsManager;

		internal RiskAssessmentsManager RiskAssessments
		{
			get { return GetSubManager(ref riskAssessmentsManager); }
		}


		private DefaultTaskPermissionInfoManager defaultTaskPermissionInfoManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DefaultTaskPermissionInfoManager DefaultTaskPermissionInfo
		{
			get { return GetSubManager(ref defaultTaskPermissionInfoManager); }
		}

		private AutogroupManager autogroupManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal AutogroupManager Autogroup
		{
			// DebuggerStepThrough makes the debugger step over this getter instead of into it. The
			// attribute appears on some getters and not others, and it does not change what they
			// return.
			[DebuggerStepThrough] get { return GetSubManager(ref autogroupManager); }
		}

		private ResourceAllocationManager resourceAllocationManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ResourceAllocationManager ResourceAllocation
		{
			[DebuggerStepThrough] get { return GetSubManager(ref resourceAllocationManager); }
		}

		private BandRateOverrideManager bandRateOverride;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BandRateOverrideManager BandRateOverride
		{
			[DebuggerStepThrough] get { return GetSubManager(ref bandRateOverride); }
		}

		private BurdenRateOverrideManager burdenRateOverride;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal BurdenRateOverrideManager BurdenRateOverride
		{
			[DebuggerStepThrough] get { return GetSubManager(ref burdenRateOverride); }
		}

		private ExchangeRateOverrideManager exchangeRateOverride;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ExchangeRateOverrideManager ExchangeRateOverride
		{
			[DebuggerStepThrough] get { return GetSubManager(ref exchangeRateOverride); }
		}

		private FactorRateOverrideManager factorRateOverride;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FactorRateOverrideManager FactorRateOverride
		{
			get { return GetSubManager(ref factorRateOverride); }
		}

		private ProposalNotesManager notesManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ProposalNotesManager Notes
		{
			get { return GetSubManager(ref notesManager); }
		}

		private DirectRateOverrideManager directRateOverride;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal DirectRateOverrideManager DirectRateOverride
		{
			[DebuggerStepThrough] get { return GetSubManager(ref directRateOverride); }
		}

		private ScheduledRateOverrideManager scheduledRateOverride;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ScheduledRateOverrideManager ScheduledRateOverride
		{
			[DebuggerStepThrough] get { return GetSubManager(ref scheduledRateOverride); }
		}

		private ProductAssignmentManager productAssignmentManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ProductAssignmentManager ProductAssignment
		{
			[DebuggerStepThrough] get { return GetSubManager(ref productAssignmentManager); }
		}

		private ResourceSelectionManager resourceSelectionManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ResourceSelectionManager ResourceSelection
		{
			[DebuggerStepThrough] get { return GetSubManager(ref resourceSelectionManager); }
		}

		private TaskSelectionManager taskSelectionManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TaskSelectionManager TaskSelection
		{
			[DebuggerStepThrough] get { return GetSubManager(ref taskSelectionManager); }
		}

		private TravelRateOverrideManager travelRateOverride;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TravelRateOverrideManager TravelRateOverride
		{
			[DebuggerStepThrough] get { return GetSubManager(ref travelRateOverride); }
		}



		private WorkflowStepManager WorkflowStepManager;


		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal WorkflowStepManager WorkflowStep
		{
			get { return GetSubManager(ref WorkflowStepManager); }
		}

		private MaterialAssignmentManager materialAsignmentManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal MaterialAssignmentManager MaterialAssignment
		{
			[DebuggerStepThrough] get { return GetSubManager(ref materialAsignmentManager); }
		}

		private PrpResourceFieldDefinitionManager resourceFieldDefinitionManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal PrpResourceFieldDefinitionManager ResourceFieldDefinition
		{
			get { return GetSubManager(ref resourceFieldDefinitionManager); }
		}

		private SummaryFieldDefinitionManager summaryFieldDefinitionManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SummaryFieldDefinitionManager SummaryFieldDefinition
		{
			get { return GetSubManager(ref summaryFieldDefinitionManager); }
		}

		internal TaskManager taskManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TaskManager Task
		{
			get { return GetSubManager(ref taskManager); }
		}



		#endregion

		#region Event System

		/// <summary>
		/// Holds the objects notified by OnProposalChanged. It is read by index through Count and
		/// GetAt rather than enumerated.
		/// </summary>
		private VALNOTEC.Core.Collections.SetBuffer<IProposalChangeListener> changeListeners =
			new VALNOTEC.Core.Collections.SetBuffer<IProposalChangeListener>(0);

		/// <summary>
		/// Private, so the manager cannot be created with new outside this class.
		/// </summary>
		private ProposalEntityManager()
		{
		}

		internal void RegisterChangeListener(IProposalChangeListener item)
		{
			changeListeners.Add(item);
		}

		/// <summary>
		/// The set keeps its reference to a registered listener until this is called, and until
		/// then the listener keeps receiving OnProposalChanged.
		/// </summary>
		internal void UnregisterChangeListener(IProposalChangeListener item)
		{
			changeListeners.Remove(item);
		}

		/// <summary>
		/// Fans a proposal change out to each registered listener by calling its own
		/// OnProposalChanged.
		/// </summary>
		internal void OnProposalChanged()
		{
			// Count is read once before the loop, so the loop bound is not rechecked if a callback
			// registers or unregisters listeners. The post-decrement test visits indices Count-1
			// down to 0. With three listeners, i becomes 2, 1 and 0, and the loop exits when the
			// test sees 0. With none, the body never runs.
			int i = changeListeners.Count;
			while (i-- > 0)
			{
				changeListeners.GetAt(i).OnProposalChanged();
			}
		}

		#endregion

	}

	internal sealed class ProposalFWPFormInfoManager : FWPFormInfoManager<Proposal, ProposalFWPFormInfo>
	{
		/// <summary>
		/// Returns a reference to the Proposal's own field, so the base manager can read and
		/// replace the form info in place without a setter.
		/// </summary>
		protected override ref ProposalFWPFormInfo GetItemRef(Proposal parent)
		{
			return ref parent.fWPFormInfo;
		}
	}

	internal sealed class ProposalDOEForm4620InfoManager : DOEForm4620InfoManager<Proposal, ProposalDOEForm4620Info>
	{
		/// <summary>
		/// Same ref binding, here to the Proposal's dOEForm4620InfoBInfo field.
		/// </summary>
		protected override ref ProposalDOEForm4620Info GetItemRef(Proposal parent)
		{
			return ref parent.dOEForm4620InfoBInfo;
		}
	}

	/// <summary>
	/// Collection manager nested in BusinessEntity. Its generic arguments tie LaborCategory items
	/// to their collection, data, buffer and edit-context types, and the two overrides bind it to
	/// Proposal.laborCategories.
	/// </summary>
	internal sealed class LaborCategoryManager :
				BusinessEntity<Proposal, LaborCategoryCollection, LaborCategory, LaborCategoryData, LaborCategoryDataBuffer, BOEditContext<LaborCategoryDataBuffer>>.BMManager
	{
		private LaborCategoryManager()
		{
		}

		protected override LaborCategoryCollection GetCollectionValue(Proposal parent)
		{
			return parent.laborCategories;
		}
		/// <summary>
		/// Assigns whatever collection it receives, null included, straight to the field and
		/// replaces any existing one.
		/// </summary>
		protected override void SetCollectionValue(Proposal parent, LaborCategoryCollection value)
		{
			parent.laborCategories = value;
		}
	}

	/// <summary>
	/// Single-item manager for the Proposal's MS Project mapping. Unlike the loader-based managers
	/// below, it creates new content itself and initializes it with only the parent.
	/// </summary>
	internal sealed class MSProjectMappingManager : BOParentContentManager<Proposal, MSProjectMapping, MSProjectMappingData>
	{
		protected override ref MSProjectMapping GetItemRef(Proposal parent)
		{
			return ref parent.msProjectMapping;
		}
		protected override void InitializeItem(MSProjectMapping target, Proposal parent)
		{
			target.Initialize(parent);
		}
		/// <summary>
		/// New content is built directly in the parent's slot. A fresh instance from DefaultFactory
		/// is stored first and then initialized.
		/// </summary>
		protected override void InitializeNewContent(Proposal parent)
		{
			// A ref local, so the assignments below write straight into Proposal.msProjectMapping.
			ref var item = ref GetItemRef(parent);
			item = VALNOTEC.Core.DefaultFactory<MSProjectMapping>.CreateInstance();
			// Because the instance is stored before InitializeItem runs, the Proposal already
			// refers to it during initialization. If initialization throws, the slot is reset to
			// null and the exception is rethrown unchanged, so the Proposal is not left holding a
			// half-initialized mapping.
			try
			{
				InitializeItem(item, parent);
			}
			catch
			{
				item = null;
				throw;
			}
		}
		/// <summary>
		/// Unloading delegates to DisposeContent for this parent.
		/// </summary>
		protected override void UnloadContent(Proposal parent)
		{
			DisposeContent(parent);
		}
	}

	internal sealed class ProcessLogEntryManager :
				BusinessEntity<Proposal, ProcessLogEntryCollection, ProcessLogEntry, ProcessLogEntryData, ProcessLogEntryDataBuffer, BOEditContext<ProcessLogEntryDataBuffer>>.BMManager
	{
		private ProcessLogEntryManager()
		{
		}

		protected override ProcessLogEntryCollection GetCollectionValue(Proposal parent)
		{
			return parent.processLogEntries;
		}
		protected override void SetCollectionValue(Proposal parent, ProcessLogEntryCollection value)
		{
			parent.processLogEntries = value;
		}
	}

	/// <summary>
	/// Manager for the Proposal's rate card elements. It owns the Period sub-manager, which in turn
	/// owns Base, giving the chain Proposal → RateCardElement → RateCardPeriod →
	/// RateCardPeriodBase.
	/// </summary>
	internal sealed class RateCardElementManager :
				BusinessEntity<Proposal, RateCardElementCollection, RateCardElement, RateCardElementData, RateCardElementDataBuffer, BOEditContext<RateCardElementDataBuffer>>.BMManager
	{
		private RateCardElementManager()
		{
		}

		protected override RateCardElementCollection GetCollectionValue(Proposal parent)
		{
			return parent.rateCardElements;
		}
		protected override void SetCollectionValue(Proposal parent, RateCardElementCollection value)
		{
			parent.rateCardElements = value;
		}

		protected override void UnloadContent(Proposal parent)
		{
			DisposeContent(parent);
		}

		/// <summary>
		/// Loads a whole rate card in one pass. DataManager returns the content for the parent
		/// Proposal's Id, and one loader per level is added to a shared BOLoadContext before a
		/// single Execute.
		/// </summary>
		internal override void LoadCollection(RateCardElementCollection target)
		{
			var content = DataManager.GetProposalRateCardContent(target.Parent.Id);

			// The using block disposes the context even when Execute or a PrepareLoader call
			// throws.
			using (var ctx = new BOLoadContext())
			{
				// Loaders are added parent level first: elements here, then periods through
				// Period, then bases through Period.Base. Each content field is passed by ref, so
				// PrepareLoader may read or replace it within content.
				ctx.Add(PrepareLoader(ref content.RateCardElement));
				ctx.Add(Period.PrepareLoader(ref content.RateCardPeriod));
				ctx.Add(Period.Base.PrepareLoader(ref content.RateCardPeriodBase));
				ctx.Execute();
			}
		}

		/// <summary>
		/// Sub-manager for the periods under each RateCardElement, reached through the Period
		/// property.
		/// </summary>
		private RateCardPeriodManager periodManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RateCardPeriodManager Period
		{
			get { return GetSubManager(ref periodManager); }
		}
	}

	/// <summary>
	/// Middle level of the rate card chain. It binds each RateCardElement's periods field and
	/// exposes Base for the level below.
	/// </summary>
	internal sealed class RateCardPeriodManager :
				BusinessEntity<RateCardElement, RateCardPeriodCollection, RateCardPeriod, RateCardPeriodData, RateCardPeriodDataBuffer, BOEditContext<RateCardPeriodDataBuffer>>.BMManager
	{
		private RateCardPeriodManager()
		{
		}

		protected override RateCardPeriodCollection GetCollectionValue(RateCardElement parent)
		{
			return parent.periods;
		}
		protected override void SetCollectionValue(RateCardElement parent, RateCardPeriodCollection value)
		{
			parent.periods = value;
		}

		/// <summary>
		/// Internal backing field, readable elsewhere in the assembly without calling
		/// GetSubManager.
		/// </summary>
		internal RateCardPeriodBaseManager baseManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal RateCardPeriodBaseManager Base
		{
			get { return GetSubManager(ref baseManager); }
		}
	}

	/// <summary>
	/// Lowest level of the rate card chain, bound to RateCardPeriod.bases. It declares no
	/// sub-managers of its own.
	/// </summary>
	internal sealed class RateCardPeriodBaseManager :
				BusinessEntity<RateCardPeriod, RateCardPeriodBaseCollection, RateCardPeriodBase, RateCardPeriodBaseData, RateCardPeriodBaseDataBuffer, BOEditContext<RateCardPeriodBaseDataBuffer>>.BMManager
	{
		private RateCardPeriodBaseManager()
		{
		}

		protected override RateCardPeriodBaseCollection GetCollectionValue(RateCardPeriod parent)
		{
			return parent.bases;
		}
		protected override void SetCollectionValue(RateCardPeriod parent, RateCardPeriodBaseCollection value)
		{
			parent.bases = value;
		}
	}

	/// <summary>
	/// Single-item manager for Proposal.resourceInfoMap. Its data arrives through a Loader rather
	/// than the item being created empty.
	/// </summary>
	internal sealed class ResourceInfoMapManager : BOParentContentManager<Proposal, ResourceInfoMap, ResourceInfoMapData>
	{
		/// <summary>
		/// The pending loader, if any. It is set by PrepareLoader and cleared at the end of Execute
		/// or on Dispose, and InitializeItem reads its Data while it is set.
		/// </summary>
		private Loader loader;

		protected override ref ResourceInfoMap GetItemRef(Proposal parent)
		{
			return ref parent.resourceInfoMap;
		}
		/// <summary>
		/// loader?.Data passes the pending loader's data while one is set, and passes null to
		/// Initialize otherwise.
		/// </summary>
		protected override void InitializeItem(ResourceInfoMap target, Proposal parent)
		{
			target.Initialize(parent, loader?.Data);
		}

		/// <summary>
		/// Returns null when data is null. In that case no loader is stored and the current loader
		/// field is left as it was.
		/// </summary>
		internal BOLoader PrepareLoader(ResourceInfoMapData data)
		{
			return Loader.Create(this, data);
		}

		private sealed class Loader : BOLoader
		{
			private ResourceInfoMapManager manager;

			public ResourceInfoMapData Data { get; private set; }

			/// <summary>
			/// Creating a loader also registers it on the manager and replaces any earlier pending
			/// loader, which then no longer feeds InitializeItem.
			/// </summary>
			public static Loader Create(ResourceInfoMapManager manager, ResourceInfoMapData data)
			{
				if (data == null)
					return null;

				manager.loader = new Loader() { manager = manager, Data = data };
				return manager.loader;
			}
			/// <summary>
			/// ResolveItem runs while manager.loader still points here, so InitializeItem sees this
			/// Data, and the field is cleared only afterward. If ResolveItem throws, the clear is
			/// skipped and DisposeCore clears it instead.
			/// </summary>
			protected override void ExecuteCore()
			{
				manager.ResolveItem();
				manager.loader = null;
			}
			protected override void DisposeCore()
			{
				// Clears the field only if it still refers to this loader, so disposing a
				// superseded loader does not drop a newer pending one. For example, if loaders A
				// and then B are created, disposing A leaves manager.loader as B.
				if (manager.loader == this)
					manager.loader = null;

				base.DisposeCore();
			}
		}
	}

	/// <summary>
	/// Same loader scheme as ResourceInfoMapManager, bound to Proposal.sectionBInfo. It adds an
	/// Element sub-manager for the items inside Section B.
	/// </summary>
	internal sealed class SectionBInfoManager : BOParentContentManager<Proposal, SectionBInfo, SectionBInfoData>
	{
		private Loader loader;

		protected override ref SectionBInfo GetItemRef(Proposal parent)
		{
			return ref parent.sectionBInfo;
		}
		protected override void InitializeItem(SectionBInfo target, Proposal parent)
		{
			target.Initialize(parent, loader?.Data);
		}

		internal BOLoader PrepareLoader(SectionBInfoData data)
		{
			return Loader.Create(this, data);
		}

		/// <summary>
		/// Manager for SectionBInfo.elements, reached through Element. Its parent is the
		/// SectionBInfo item, not the Proposal.
		/// </summary>
		private SectionBElementManager elementManager;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal SectionBElementManager Element
		{
			get { return GetSubManager(ref elementManager); }
		}

		/// <summary>
		/// Behaves like ResourceInfoMapManager.Loader. It stores itself on the manager when created
		/// and clears that field after ResolveItem, or on dispose if it is still the current one.
		/// </summary>
		private sealed class Loader : BOLoader
		{
			private SectionBInfoManager manager;

			public SectionBInfoData Data { get; private set; }

			public static Loader Create(SectionBInfoManager manager, SectionBInfoData data)
			{
				if (data == null)
					return null;

				manager.loader = new Loader() { manager = manager, Data = data };
				return manager.loader;
			}
			protected override void ExecuteCore()
			{
				manager.ResolveItem();
				manager.loader = null;
			}
			protected override void DisposeCore()
			{
				if (manager.loader == this)
					manager.loader = null;

				base.DisposeCore();
			}
		}
	}

	/// <summary>
	/// Collection manager that binds each SectionBInfo's elements field.
	/// </summary>
	internal sealed class SectionBElementManager :
				BusinessEntity<SectionBInfo, SectionBElementCollection, SectionBElement, SectionBElementData, SectionBElementDataBuffer, BOEditContext<SectionBElementDataBuffer>>.BMManager
	{
		private SectionBElementManager()
		{
		}

		protected override SectionBElementCollection GetCollectionValue(SectionBInfo parent)
		{
			return parent.elements;
		}
		protected override void SetCollectionValue(SectionBInfo parent, SectionBElementCollection value)
		{
			parent.elements = value;
		}
	}

	/// <summary>
	/// Same loader scheme again, bound to Proposal.summaryFieldMap. InitializeItem receives the
	/// pending loader's data, or null when none is set.
	/// </summary>
	internal sealed class SummaryFieldMapManager : BOParentContentManager<Proposal, SummaryFieldMap, SummaryFieldMapData>
	{
		private Loader loader;

		protected override ref SummaryFieldMap GetItemRef(Proposal parent)
		{
			return ref parent.summaryFieldMap;
		}
		protected override void InitializeItem(SummaryFieldMap target, Proposal parent)
		{
			target.Initialize(parent, loader?.Data);
		}

		internal BOLoader PrepareLoader(SummaryFieldMapData data)
		{
			return Loader.Create(this, data);
		}

		private sealed class Loader : BOLoader
		{
			private SummaryFieldMapManager manager;

			public SummaryFieldMapData Data { get; private set; }

			/// <summary>
			/// Returns null for null data without touching manager.loader, matching the other two
			/// loaders.
			/// </summary>
			public static Loader Create(SummaryFieldMapManager manager, SummaryFieldMapData data)
			{
				if (data == null)
					return null;

				manager.loader = new Loader() { manager = manager, Data = data };
				return manager.loader;
			}
			protected override void ExecuteCore()
			{
				manager.ResolveItem();
				manager.loader = null;
			}
			protected override void DisposeCore()
			{
				if (manager.loader == this)
					manager.loader = null;

				base.DisposeCore();
			}
		}
	}
}
