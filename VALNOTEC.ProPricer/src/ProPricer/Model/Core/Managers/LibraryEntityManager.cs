/*
 * Root manager for a Library that offers one sub-manager per kind of library content, from CER
 * tables and curves to resources, rates, text templates and vendor field definitions. Every
 * property follows the same pattern: its backing field is passed by reference to GetSubManager,
 * which can store the sub-manager in it, and the property returns the result. No backing field is
 * assigned in this class itself. DebuggerBrowsable(Never) keeps every property out of debugger
 * views, so looking at the manager in a debugger does not run GetSubManager for each one.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
  internal sealed class LibraryEntityManager : BORootManager<Library>
  {
    /// <summary>
    /// Each backing field below starts null and should be reached through its property, not read
    /// directly.
    /// </summary>
    private CerTableManager cerTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal CerTableManager CerTable
    {
      // DebuggerStepThrough makes the debugger step over this getter. Only block-bodied getters
      // carry it; expression-bodied properties such as TravelExpenseDefinition do not.
      [DebuggerStepThrough]
      get => GetSubManager(ref cerTableManager);
    }

    private TravelExpenseDefinitionManager travelExpenseDefinitionManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TravelExpenseDefinitionManager TravelExpenseDefinition => GetSubManager(ref travelExpenseDefinitionManager);

    /// <summary>
    /// This field has the same name as its type. Inside GetSubManager(ref ResourceSetTableManager)
    /// the name binds to this field, not to the type, because member lookup finds the field first.
    /// </summary>
    private ResourceSetTableManager ResourceSetTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceSetTableManager ResourceSetTable
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref ResourceSetTableManager);
    }

    /// <summary>
    /// Same naming as the field above: in the WorkSchedule getter, WorkScheduleManager refers to
    /// this field, not to the type.
    /// </summary>
    private WorkScheduleManager WorkScheduleManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal WorkScheduleManager WorkSchedule => GetSubManager(ref WorkScheduleManager);

    private WorkScheduleTableManager workScheduleTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal WorkScheduleTableManager WorkScheduleTable => GetSubManager(ref workScheduleTableManager);

    /// <summary>
    /// Internal rather than private, so other code in the assembly can read or replace the field
    /// directly without going through the Folder getter.
    /// </summary>
    internal FolderManager folderManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FolderManager Folder => GetSubManager(ref folderManager);

    private EscalationRateTableManager escalationRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal EscalationRateTableManager EscalationRateTable => GetSubManager(ref escalationRateTableManager);

    private FactorManager factorManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FactorManager Factor
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref factorManager);
    }

    private MaterialSelectionManager materialSelectionManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal MaterialSelectionManager MaterialSelection
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref materialSelectionManager);
    }

    private TravelRateTableManager travelRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TravelRateTableManager TravelRateTable
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref travelRateTableManager);
    }

    private AccountingCalendarManager accountingCalendarManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal AccountingCalendarManager AccountingCalendar
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref accountingCalendarManager);
    }

    private AlgorithmManager algorithmManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal AlgorithmManager Algorithm
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref algorithmManager);
    }

    private AssetTableManager assetTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal AssetTableManager AssetTable
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref assetTableManager);
    }

    private BandRateTableManager bandRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal BandRateTableManager BandRateTable => GetSubManager(ref bandRateTableManager);

    private BurdenPoolManager burdenPoolManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal BurdenPoolManager BurdenPool
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref burdenPoolManager);
    }

    private BurdenRateTableManager burdenRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal BurdenRateTableManager BurdenRateTable => GetSubManager(ref burdenRateTableManager);

    private ResourceRateTableManager resourceRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceRateTableManager ResourceRateTable
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref resourceRateTableManager);
    }

    private CurveManager curveManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal CurveManager Curve
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref curveManager);
    }

    private ExchangeRateTableManager exchangeRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ExchangeRateTableManager ExchangeRateTable
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref exchangeRateTableManager);
    }

    private FactorRateTableManager factorRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FactorRateTableManager FactorRateTable => GetSubManager(ref factorRateTableManager);

    private MaterialLibraryManager materialLibraryManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal MaterialLibraryManager MaterialLibrary => GetSubManager(ref materialLibraryManager);

    private MaterialCostSourceFieldDefinitionManager materialCostSourceFieldDefinitionManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal MaterialCostSourceFieldDefinitionManager MaterialCostSourceFieldDefinition => GetSubManager(ref materialCostSourceFieldDefinitionManager);

    private MaterialFieldDefinitionManager materialFieldDefinitionManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal MaterialFieldDefinitionManager MaterialFieldDefinition => GetSubManager(ref materialFieldDefinitionManager);

    /// <summary>
    /// Internal like folderManager, so the product manager field can be reached from elsewhere in
    /// the assembly without calling GetSubManager.
    /// </summary>
    internal ProductManager productManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ProductManager Product => GetSubManager(ref productManager);

    private ScheduledRateTableManager scheduledRateTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ScheduledRateTableManager ScheduledRateTable => GetSubManager(ref scheduledRateTableManager);

    private SOWTextTemplateManager sOWTextTemplateManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SOWTextTemplateManager SOWTextTemplate
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref sOWTextTemplateManager);
    }

    private BOETextTemplateManager bOETextTemplateManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal BOETextTemplateManager BOETextTemplate
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref bOETextTemplateManager);
    }

    private ResourceGroupManager resourceGroupManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceGroupManager ResourceGroup
    {
      // Unlike the other block-bodied getters, this one has no DebuggerStepThrough, so the
      // debugger steps into it.
      get => GetSubManager(ref resourceGroupManager);
    }

    /// <summary>
    /// The private constructor means no other class can create a LibraryEntityManager with new.
    /// </summary>
    private LibraryEntityManager()
    {}

    /// <summary>
    /// resouceSetManager backs ResourceSet; the ResourceSetTable property uses the separate
    /// ResourceSetTableManager field, so the two managers never share storage.
    /// </summary>
    private ResourceSetManager resouceSetManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceSetManager ResourceSet => GetSubManager(ref resouceSetManager);

    private RateBandManager rateBandManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal RateBandManager RateBand
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref rateBandManager);
    }

    private ResourceManager resourceManager;

    /// <summary>
    /// Resource and ResourceClass each have their own field and sub-manager, even though their
    /// names are close.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceManager Resource => GetSubManager(ref resourceManager);

    private ResourceClassManager resourceClassManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceClassManager ResourceClass
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref resourceClassManager);
    }

    private ResourceFieldDefinitionManager resourceFieldDefinitionManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ResourceFieldDefinitionManager ResourceFieldDefinition => GetSubManager(ref resourceFieldDefinitionManager);

    private SmallBusinessCodeManager smallBusinessCodeManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SmallBusinessCodeManager SmallBusinessCode
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref smallBusinessCodeManager);
    }

    private TitleTableManager titleTableManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TitleTableManager TitleTable
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref titleTableManager);
    }

    private TravelManager travelManager;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TravelManager Travel
    {
      [DebuggerStepThrough]
      get => GetSubManager(ref travelManager);
    }

    private VendorFieldDefinitionManager vendorFieldDefinitionManager;

    /// <summary>
    /// Last of the sub-managers. A further kind of library content fits the same pattern: a private
    /// field plus a property that passes it by ref to GetSubManager, with the same
    /// DebuggerBrowsable attribute.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal VendorFieldDefinitionManager VendorFieldDefinition => GetSubManager(ref vendorFieldDefinitionManager);
  }
}
