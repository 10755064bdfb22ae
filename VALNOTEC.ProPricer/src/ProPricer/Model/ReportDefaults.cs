/*
 * Holds one workspace's report settings and keeps them in step with stored data. Those settings
 * are the burden-rate printing options, an optional script file name, standard and comparison
 * header lines, a footer, two CRW flags and the names given to generated worksheets. Initialize
 * sets the parent and manager, copies the workspace id and pulls master data. UpdateContent copies
 * that data into dataBuffer, and PushContent copies the buffer back into a data object. Every
 * public property reads and writes dataBuffer through a shared static descriptor, and
 * UpdateModificationFlags compares the buffer with the edit context's original. The worksheet-name
 * descriptors keep each composed sheet name within 31 characters, reject certain characters and
 * reject duplicate names that differ only in case.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

#endregion

namespace VALNOTEC.ProPricer.Model
{
  /// <summary>
  /// Represents the configuration defaults related to generation of reports. This class cannot be inherited.
  /// </summary>
  [BODescriptorType(typeof(ReportDefaults.Descriptor))]
  [BMSingleton]
  [BMRedirectParent]
  public sealed class ReportDefaults : BusinessEntity<ReportDefaultsData, ReportDefaultsDataBuffer, BOEditContext<ReportDefaultsDataBuffer>>, General.IParentContent, INotifyChanged
  {

    internal ReportCategoryCollection categories = null;
    internal DefaultFWPFormInfo fWPFormInfoBInfo = null;
    internal DefaultDOEForm4620Info dOEForm4620InfoBInfo = null;
    internal ReportDefaultsCoverSheetInfo coverSheetInfo = null;

		#region Properties

		/// <summary>
		/// Gets a <see cref="ReportCategoryCollection"/> containing all <see cref="ReportCategory"/> objects associated to this business object.
		/// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ReportCategoryCollection Categories { get { return SubEntityManager.Category.ResolveCollection(this); } }
		/// <summary>
		/// Gets the <see cref="DefaultFWPFormInfo"/> associated to this business object.
		/// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DefaultFWPFormInfo FWPFormInfo { get { return SubEntityManager.FWPFormInfo.ResolveItem(this); } }
		/// <summary>
		/// Gets the <see cref="DefaultDOEForm4620Info"/> associated to this business object.
		/// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public DefaultDOEForm4620Info DOEForm4620Info { get { return SubEntityManager.DOEForm4620Info.ResolveItem(this); } }
    /// <summary>
    /// Like the other sub-entity accessors, this resolves through the manager on every read. It
    /// only works after Initialize has stored the manager; before that SubEntityManager returns
    /// null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public ReportDefaultsCoverSheetInfo CoverSheetInfo { get { return SubEntityManager.CoverSheetInfo.ResolveItem(this); } }
      
		#endregion


    #region Manager

		/// <summary>
		/// Set only by Initialize. Every sub-entity accessor above depends on this manager.
		/// </summary>
		private ReportDefaultsManager manager;

		/// <summary>
		/// Gives the descriptors and accessors internal access to the manager that Initialize
		/// stored.
		/// </summary>
		internal ReportDefaultsManager SubEntityManager { get { return this.manager; } }

    #endregion


    #region Constructor

    /// <summary>
    /// Construction alone leaves parent, manager, id and Worksheets unset. Initialize must run
    /// before any accessor, descriptor or data operation is used on the instance.
    /// </summary>
    private ReportDefaults()
		{
    }

    /// <summary>
    /// The steps must run in this order. The parent and manager are stored first, the id is copied
    /// from the workspace, and Worksheets is created before content is loaded into the buffer.
    /// </summary>
    internal void Initialize(Workspace parent, ReportDefaultsManager manager)
    {
      this.parent = parent;
      this.manager = manager;
      // Runs after the parent and manager exist but before the id is assigned or any content is
      // pulled.
      OnPreInitialize();
      // The entity takes its parent workspace's id. PullContent, GetUpdateCommand and GetLockKey
      // all key on it, so there is one set of report defaults per workspace id.
      id = parent.Id;
      // The Worksheets facade keeps only a reference to this entity. It can be created before the
      // buffer holds data because it reads the buffer lazily through descriptors.
      Worksheets = new WorksheetNames(this);
      // Pulls master-flagged data by the id just assigned and hands it to the base Initialize
      // overload. PullContent would use an unset id if it ran before the previous lines.
      Initialize(this.PullContent(CoreDataFlags.Master));
    }

    #endregion

    #region Descriptor

		/// <summary>
		/// Gets the descriptor of this business object.
		/// </summary>
		/// <returns>Reference to the <see cref="BODescriptor"/> instance holding all descriptors of this business object.</returns>
		public static BODescriptor GetDescriptor()
		{
			// Looks the descriptor up by type, so every instance shares the same descriptor
			// object.
			return General.BODescriptor.GetDescriptor<ReportDefaults>();
		}

		/// <summary>
		/// Lets the base component machinery reach the same static descriptor that GetDescriptor
		/// returns.
		/// </summary>
		protected override BODescriptor GetComponentDescriptor()
		{
			// Delegates to the static lookup, so an instance never holds a descriptor of its own.
			return GetDescriptor();
		}

		#endregion

    #region Parent

    /// <summary>
    /// Assigned once in Initialize. Parent, ParentEntity and GetParentObject all return this same
    /// field.
    /// </summary>
    private Workspace parent;

    /// <summary>
    /// Gets the parent object of this business object.
    /// </summary>
    public Workspace Parent { get { return this.parent; } }

    /// <summary>
    /// Gets null as this component has no parent collection.
    /// </summary>
    public Null ParentCollection { get { return null; } }

    /// <summary>
    /// Internal alias of Parent, kept so internal code can reach the workspace without going
    /// through the public member.
    /// </summary>
    internal Workspace ParentEntity { get { return this.parent; } }
    /// <summary>
    /// The base class walks up to the workspace through this override, not through a collection.
    /// </summary>
    protected sealed override Model.General.CoreObject GetParentObject() { return this.parent; }
    /// <summary>
    /// Always null, matching ParentCollection above: the entity is a direct child of the workspace
    /// and does not sit in a collection.
    /// </summary>
    protected sealed override Model.General.CoreCollection GetParentCollection() { return null; }  

    #endregion


    #region Data Operation

    /// <summary>
    /// Builds an update modification addressed by this entity's id, which equals the workspace id.
    /// </summary>
    internal sealed override Modification GetUpdateCommand(ReportDefaultsData data)
    {
      return Modification.UpdateEntity<ReportDefaults, ReportDefaultsData>(this.Id, data);
    }

    /// <summary>
    /// Loads data for this id, limited to the requested flags. Initialize always asks for Master,
    /// the only flag listed as supported below.
    /// </summary>
    protected sealed override ReportDefaultsData PullContent(CoreDataFlags flags)
    {
      return DataManager.GetEntityData<ReportDefaults, ReportDefaultsData>(this.Id, flags);
    }

    /// <summary>
    /// Master is the only supported flag. UpdateContent and PushContent likewise act only when the
    /// Master flag is set.
    /// </summary>
    internal override CoreDataFlags SupportedDataFlags { get { return CoreDataFlags.Master; } }

    #endregion

    #region Locking

    /// <summary>
    /// Always lockable. The key built below determines what a lock covers.
    /// </summary>
    protected sealed override bool IsLockable() { return true; }

    /// <summary>
    /// The lock key combines the type with the id. Because the id is the workspace id, each
    /// workspace has one lock for its report defaults.
    /// </summary>
    protected sealed override LockKey GetLockKey()
    {
      return LockKey.Create<ReportDefaults>(base.id);
    }

    #endregion


    #region Initialization

    /// <summary>
    /// A new instance needs no defaults of its own beyond what the base class provides.
    /// </summary>
    protected override void OnInitializeNew() { }

    /// <summary>
    /// Copies a data object into the edit buffer. Nothing happens unless the source carries the
    /// Master flag, so data without that flag leaves the buffer unchanged.
    /// </summary>
    protected override void UpdateContent(ReportDefaultsData source)
		{
			if (source.dataFlags[CoreDataFlags.Master])
			{
				// Scalar settings are copied first. These are the values that MasterDataEquals
				// later compares directly.
				dataBuffer.PrintBurRateAndBases = source.PrintBurRateAndBases;
				dataBuffer.AverageBurRateDecimals = source.AverageBurRateDecimals;
				dataBuffer.ScriptFileName = source.ScriptFileName;

				// A new array sized to RptHeaders.Length is allocated rather than the source array
				// being kept, so later edits to the buffer cannot change the source object.
				this.dataBuffer.RptStdTitle = new string[CoreSystemSettingsData.RptHeaders.Length];

				var rptHeadLines = source.RptHeadLines;
				// Copies exactly RptHeaders.Length entries. A source array shorter than that
				// throws IndexOutOfRangeException, and any extra entries are ignored.
				for (int i = 0; i < CoreSystemSettingsData.RptHeaders.Length; i++)
					this.dataBuffer.RptStdTitle[i] = rptHeadLines[i];

				// The comparison headers get their own new array for the same reason as the
				// standard headers.
				this.dataBuffer.RptCompTitle = new string[CoreSystemSettingsData.RptHeaders.Length];

				var compRptHeadLines = source.RptCompHeadLines;
				// Uses the same length as the standard headers, so the source's comparison array
				// must hold at least that many entries.
				for (int i = 0; i < CoreSystemSettingsData.RptHeaders.Length; i++)
					this.dataBuffer.RptCompTitle[i] = compRptHeadLines[i];

				this.dataBuffer.RptFooter = source.RptFooter;
				this.dataBuffer.CRWFullPricing = source.CRWFullPricing;
				this.dataBuffer.CRWUseBidCurrency = source.CRWUseBidCurrency;

				#region Worksheets

				// Worksheet names come from the source's nested Worksheet object, while the
				// comparison prefix and separator are read from the source itself.
				var worksheets = source.Worksheet;

				this.dataBuffer.WorksheetRateBands = worksheets.RateBands;
				this.dataBuffer.WorksheetDirectRates = worksheets.DirectRates;
				this.dataBuffer.WorksheetDirectRatesExpected = worksheets.DirectRatesExpected;
				this.dataBuffer.WorksheetBurdenRates = worksheets.BurdenRates;
				this.dataBuffer.WorksheetBurdenRatesExpected = worksheets.BurdenRatesExpected;
				this.dataBuffer.WorksheetExchangeRates = worksheets.ExchangeRates;
				this.dataBuffer.WorksheetScheduledRates = worksheets.ScheduledRates;
				this.dataBuffer.WorksheetRateCard = worksheets.RateCard;
				this.dataBuffer.WorksheetAccountingCalendar = worksheets.AccountingCalendar;
				this.dataBuffer.WorksheetWorkSchedule = worksheets.WorkSchedule;
				this.dataBuffer.WorksheetBurdenCap = worksheets.BurdenCap;
				this.dataBuffer.WorksheetCapFactor = worksheets.CapFactor;
				this.dataBuffer.WorksheetFormula = worksheets.Formula;
				this.dataBuffer.WorksheetTravelRates = worksheets.TravelRates;
				this.dataBuffer.WorksheetTravel = worksheets.Travel;
				this.dataBuffer.WorksheetMaterial = worksheets.Material;
				this.dataBuffer.WorksheetGroupFactors = worksheets.GroupFactors;
				this.dataBuffer.WorksheetResourceGroups = worksheets.ResourceGroups;
				this.dataBuffer.WorksheetResourceGroupBase = worksheets.ResourceGroupBase;
				this.dataBuffer.WorksheetResourceAllocations = worksheets.ResourceAllocations;
				this.dataBuffer.WorksheetResourceAllocationBase = worksheets.ResourceAllocationBase;
				this.dataBuffer.WorksheetPricing = worksheets.PricingSheet;
				this.dataBuffer.WorksheetPricingBase = worksheets.PricingSheetBase;
				this.dataBuffer.WorksheetTPEFactors = worksheets.TPEFactors;
				this.dataBuffer.WorksheetPricingBestCase = worksheets.PricingSheetBestCase;
				this.dataBuffer.WorksheetPricingWorstCase = worksheets.PricingSheetWorstCase;
				this.dataBuffer.WorksheetPricingExpected = worksheets.PricingSheetExpected;
				this.dataBuffer.WorksheetFormulaSplit = worksheets.FormulaSplit;
				// The prefix and separator sit in the worksheet region of the buffer but come from
				// top-level members of the data object.
				this.dataBuffer.ComparisonWorksheetPrefix = source.ComparisonWorksheetPrefix;
				this.dataBuffer.ComparisonWorksheetPrefixSeparator = source.ComparisonWorksheetPrefixSeparator;

				#endregion
			}
		}

    /// <summary>
    /// The mirror of UpdateContent: it writes the buffer into the target, but only when the
    /// target's Master flag is set.
    /// </summary>
    protected override void PushContent(ReportDefaultsData target)
    {
      if (target.dataFlags[CoreDataFlags.Master])
      {
        target.PrintBurRateAndBases = dataBuffer.PrintBurRateAndBases;
        target.AverageBurRateDecimals = dataBuffer.AverageBurRateDecimals;
        target.ScriptFileName = this.dataBuffer.ScriptFileName;
        // Writes into the target's existing header array rather than replacing it. The target must
        // therefore already hold arrays of at least RptHeaders.Length entries.
        var rptHeadlines = target.RptHeadLines;
                            
				for(int i = 0; i < CoreSystemSettingsData.RptHeaders.Length; i ++ ) 
					rptHeadlines[i] = this.dataBuffer.RptStdTitle[i];

				// The comparison headers are filled in place in the same way, using the standard
				// header count as their length.
				var rptCompHeadlines = target.RptCompHeadLines;
				for( int i = 0; i < CoreSystemSettingsData.RptHeaders.Length; i ++ )
					rptCompHeadlines[i] = this.dataBuffer.RptCompTitle[i];

        target.RptFooter = this.dataBuffer.RptFooter;
        target.CRWFullPricing = this.dataBuffer.CRWFullPricing;
				target.CRWUseBidCurrency = this.dataBuffer.CRWUseBidCurrency;

        #region Worksheets

        // Worksheet names are written into the target's nested Worksheet object, which must
        // already exist.
        var worksheets = target.Worksheet;

        worksheets.RateBands = this.dataBuffer.WorksheetRateBands;
        worksheets.DirectRates = this.dataBuffer.WorksheetDirectRates;
				worksheets.DirectRatesExpected = this.dataBuffer.WorksheetDirectRatesExpected;
        worksheets.BurdenRates = this.dataBuffer.WorksheetBurdenRates;
				worksheets.BurdenRatesExpected = this.dataBuffer.WorksheetBurdenRatesExpected;
        worksheets.ExchangeRates = this.dataBuffer.WorksheetExchangeRates;
        worksheets.ScheduledRates = this.dataBuffer.WorksheetScheduledRates;
        worksheets.RateCard = this.dataBuffer.WorksheetRateCard;
        worksheets.AccountingCalendar = this.dataBuffer.WorksheetAccountingCalendar;
        worksheets.WorkSchedule = this.dataBuffer.WorksheetWorkSchedule;
        worksheets.BurdenCap = this.dataBuffer.WorksheetBurdenCap;
        worksheets.CapFactor = this.dataBuffer.WorksheetCapFactor;
        worksheets.Formula = this.dataBuffer.WorksheetFormula;
        worksheets.TravelRates = this.dataBuffer.WorksheetTravelRates;
        worksheets.Travel = this.dataBuffer.WorksheetTravel;
        worksheets.Material = this.dataBuffer.WorksheetMaterial;
        worksheets.GroupFactors = this.dataBuffer.WorksheetGroupFactors;
        worksheets.ResourceGroups = this.dataBuffer.WorksheetResourceGroups;
        worksheets.ResourceGroupBase = this.dataBuffer.WorksheetResourceGroupBase;
        worksheets.ResourceAllocations = this.dataBuffer.WorksheetResourceAllocations;
        worksheets.ResourceAllocationBase = this.dataBuffer.WorksheetResourceAllocationBase;
        worksheets.PricingSheet = this.dataBuffer.WorksheetPricing;
        worksheets.PricingSheetBase = this.dataBuffer.WorksheetPricingBase;
        worksheets.TPEFactors = this.dataBuffer.WorksheetTPEFactors;
        worksheets.PricingSheetBestCase = this.dataBuffer.WorksheetPricingBestCase;
        worksheets.PricingSheetWorstCase = this.dataBuffer.WorksheetPricingWorstCase;
        worksheets.PricingSheetExpected = this.dataBuffer.WorksheetPricingExpected;
        worksheets.FormulaSplit = this.dataBuffer.WorksheetFormulaSplit;
				// The prefix and separator go onto the target itself, not onto the Worksheet
				// object, matching where UpdateContent reads them from.
				target.ComparisonWorksheetPrefix = this.dataBuffer.ComparisonWorksheetPrefix;
				target.ComparisonWorksheetPrefixSeparator = this.dataBuffer.ComparisonWorksheetPrefixSeparator;

        #endregion
      }
    }

    /// <summary>
    /// Compares every master field of two buffers. The strings use ordinal value equality, so a
    /// change in case counts as a difference, and the two header arrays are compared with
    /// ArrayUtils.Equals. The &amp;&amp; chain stops at the first difference.
    /// </summary>
    private static Boolean MasterDataEquals(ReportDefaultsDataBuffer x, ReportDefaultsDataBuffer y)
    {  
      return x.PrintBurRateAndBases == y.PrintBurRateAndBases
        && x.AverageBurRateDecimals == y.AverageBurRateDecimals
        && x.ScriptFileName == y.ScriptFileName
        && x.CRWFullPricing == y.CRWFullPricing
        && x.CRWUseBidCurrency == y.CRWUseBidCurrency
        && x.WorksheetRateBands == y.WorksheetRateBands
        && x.WorksheetDirectRates == y.WorksheetDirectRates
				&& x.WorksheetDirectRatesExpected == y.WorksheetDirectRatesExpected
				&& x.WorksheetBurdenRates == y.WorksheetBurdenRates
				&& x.WorksheetBurdenRatesExpected == y.WorksheetBurdenRatesExpected
        && x.WorksheetExchangeRates == y.WorksheetExchangeRates
        && x.WorksheetScheduledRates == y.WorksheetScheduledRates
        && x.WorksheetRateCard == y.WorksheetRateCard
        && x.WorksheetAccountingCalendar == y.WorksheetAccountingCalendar
        && x.WorksheetWorkSchedule == y.WorksheetWorkSchedule
        && x.WorksheetBurdenCap == y.WorksheetBurdenCap
        && x.WorksheetCapFactor == y.WorksheetCapFactor
        && x.WorksheetFormula == y.WorksheetFormula
        && x.WorksheetTravelRates == y.WorksheetTravelRates
        && x.WorksheetTravel == y.WorksheetTravel
        && x.WorksheetMaterial == y.WorksheetMaterial
        && x.WorksheetGroupFactors == y.WorksheetGroupFactors
        && x.WorksheetResourceGroups == y.WorksheetResourceGroups
        && x.WorksheetResourceGroupBase == y.WorksheetResourceGroupBase
        && x.WorksheetResourceAllocations == y.WorksheetResourceAllocations
        && x.WorksheetResourceAllocationBase == y.WorksheetResourceAllocationBase
        && x.WorksheetPricing == y.WorksheetPricing
        && x.WorksheetPricingBase == y.WorksheetPricingBase
        && x.WorksheetTPEFactors == y.WorksheetTPEFactors
        && x.WorksheetPricingBestCase == y.WorksheetPricingBestCase
        && x.WorksheetPricingWorstCase == y.WorksheetPricingWorstCase
        && x.WorksheetPricingExpected == y.WorksheetPricingExpected
        && x.WorksheetFormulaSplit == y.WorksheetFormulaSplit        
				&& x.ComparisonWorksheetPrefix == y.ComparisonWorksheetPrefix
				&& x.ComparisonWorksheetPrefixSeparator == y.ComparisonWorksheetPrefixSeparator
				&& ArrayUtils.Equals<String>(x.RptCompTitle, y.RptCompTitle, null)
        && x.RptFooter == y.RptFooter
        && ArrayUtils.Equals<String>(x.RptStdTitle, y.RptStdTitle, null);
    }

    /// <summary>
    /// Marks Master as modified only while the buffer differs from the edit context's original. For
    /// example, renaming a sheet and then restoring its old text clears the flag again.
    /// </summary>
    protected override void UpdateModificationFlags()
    {
      this.editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, this.editContext.OriginalDataBuffer));
    }

    #endregion

    #region Events

    /// <summary>
    /// Raised from OnChanged after the base notification has run.
    /// </summary>
    public event EventHandler Changed;

    /// <summary>
    /// The base OnChanged runs first, so its own handling completes before external subscribers on
    /// Changed are notified.
    /// </summary>
    protected override void OnChanged()
    {
      base.OnChanged();

			// The null check skips the call when nothing has subscribed.
			if (Changed != null)
				Changed.SafeInvoke(this);
    }

    #endregion

    #region Validation

    /// <summary>
    /// The entity has no rules of its own, so it returns the shared empty array. Per-value checks
    /// live in the property descriptors.
    /// </summary>
    protected override BOValidationRule[] GetValidationRules() { return rules; }

    /// <summary>
    /// A single zero-length array shared by all instances, so no array is allocated per call.
    /// </summary>
    private readonly static BOValidationRule[] rules = new BOValidationRule[0];

    #endregion


    #region Operations

    /// <summary>
    /// Assigns through RptHeadLines, so the defaults pass the same descriptor as a user edit,
    /// including its 50-character limit and its copy into the buffer.
    /// </summary>
    public void RestoreHeaderDefaults()
    {
			this.RptHeadLines = CoreSystemSettingsData.RptHeaders.Defaults;
    }

    /// <summary>
    /// Same route as RestoreHeaderDefaults, but writes the comparison defaults through
    /// RptCompHeadLines and its descriptor.
    /// </summary>
    public void RestoreComparisonHeaderDefaults()
    {
			this.RptCompHeadLines = CoreSystemSettingsData.RptHeaders.ComparisonDefaults;
    }

    #endregion


    #region Properties


    /// <summary>
    /// This and each typed property down to CRWUseBidCurrency forward to a shared static descriptor
    /// with this entity as the component. Any rule a descriptor applies, such as the 0 to 6 range
    /// on AverageBurRateDecimals, belongs to that descriptor.
    /// </summary>
    public Boolean PrintBurRateAndBases
    {
      get { return PrintBurRatesAndBasesProperty.GetDescriptor().GetValue(this); }
      set { PrintBurRatesAndBasesProperty.GetDescriptor().SetValue(this, value); }
    }

    public Byte AverageBurRateDecimals
    {
      get { return AverageBurRateDecimalsProperty.GetDescriptor().GetValue(this); }
      set { AverageBurRateDecimalsProperty.GetDescriptor().SetValue(this, value); }
    }

    public String ScriptFileName
    {
      get { return ScriptFileNameProperty.GetDescriptor().GetValue(this); }
      set { ScriptFileNameProperty.GetDescriptor().SetValue(this, value); }
    }

		/// <summary>
		/// The getter returns a fresh copy of the buffer array. Changing an element of the returned
		/// array does nothing; the whole array must be assigned back.
		/// </summary>
		public String[] RptHeadLines
		{
			get	{	return RptStdHeadProperty.GetDescriptor().GetValue(this);	}
			set	{	RptStdHeadProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Same copy semantics as RptHeadLines, applied to the comparison header lines.
		/// </summary>
		public String[] RptCompHeadLines
		{
			get	{	return RptCompHeadProperty.GetDescriptor().GetValue(this);	}
			set	{	RptCompHeadProperty.GetDescriptor().SetValue(this, value); }
		}

		public String RptFooter
    {
      get { return RptFooterProperty.GetDescriptor().GetValue(this); }
      set { RptFooterProperty.GetDescriptor().SetValue(this, value); }
    }

    public Boolean CRWFullPricing
    {
      get { return CRWFullPricingProperty.GetDescriptor().GetValue(this); }
      set { CRWFullPricingProperty.GetDescriptor().SetValue(this, value); }
    }

    public Boolean CRWUseBidCurrency
    {
      get { return CRWUseBidCurrencyProperty.GetDescriptor().GetValue(this); }
      set { CRWUseBidCurrencyProperty.GetDescriptor().SetValue(this, value); }
    }

    /// <summary>
    /// Set once in Initialize. It stays null on an instance that was constructed but never
    /// initialized.
    /// </summary>
    public WorksheetNames Worksheets { get; private set; }

    #region Worksheet

    /// <summary>
    /// A stateless facade over the parent's buffer. Every property passes the parent to a worksheet
    /// or name-part descriptor, so reads and writes go to the parent's dataBuffer under the
    /// descriptors' rules.
    /// </summary>
    public sealed class WorksheetNames
    {
      /// <summary>
      /// The only state the facade holds. Its properties, RestoreDefaults and all validation act on
      /// this parent's buffer.
      /// </summary>
      private readonly ReportDefaults parent;

      internal WorksheetNames(ReportDefaults parent)
      {
        this.parent = parent;
      }


      #region Properties

      /// <summary>
      /// Like every property in this region, the value lives in the parent's buffer. Length,
      /// character and duplicate rules come from the WorksheetProperty descriptor.
      /// </summary>
      public String RateBand
      {
        get { return RateBandProperty.GetDescriptor().GetValue(parent); }
        set { RateBandProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String DirectRate
      {
        get { return DirectRateProperty.GetDescriptor().GetValue(parent); }
        set { DirectRateProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String DirectRateExpected
      {
        get { return DirectRateExpectedProperty.GetDescriptor().GetValue(parent); }
        set { DirectRateExpectedProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String BurdenRate
      {
        get { return BurdenRateProperty.GetDescriptor().GetValue(parent); }
        set { BurdenRateProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String BurdenRateExpected
      {
        get { return BurdenRateExpectedProperty.GetDescriptor().GetValue(parent); }
        set { BurdenRateExpectedProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String ExchangeRate
      {
        get { return ExchangeRateProperty.GetDescriptor().GetValue(parent); }
        set { ExchangeRateProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String ScheduledRate
      {
        get { return ScheduledRateProperty.GetDescriptor().GetValue(parent); }
        set { ScheduledRateProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String RateCard
      {
        get { return RateCardProperty.GetDescriptor().GetValue(parent); }
        set { RateCardProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String AccountingCalendar
      {
        get { return AccountingCalendarProperty.GetDescriptor().GetValue(parent); }
        set { AccountingCalendarProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String WorkSchedule
      {
        get { return WorkScheduleProperty.GetDescriptor().GetValue(parent); }
        set { WorkScheduleProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String BurdenCap
      {
        get { return BurdenCapProperty.GetDescriptor().GetValue(parent); }
        set { BurdenCapProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String CapFactor
      {
        get { return CapFactorProperty.GetDescriptor().GetValue(parent); }
        set { CapFactorProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String Formula
      {
        get { return FormulaProperty.GetDescriptor().GetValue(parent); }
        set { FormulaProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String TravelRate
      {
        get { return TravelRateProperty.GetDescriptor().GetValue(parent); }
        set { TravelRateProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String Travel
      {
        get { return TravelProperty.GetDescriptor().GetValue(parent); }
        set { TravelProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String Material
      {
        get { return MaterialProperty.GetDescriptor().GetValue(parent); }
        set { MaterialProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String GroupFactor
      {
        get { return GroupFactorProperty.GetDescriptor().GetValue(parent); }
        set { GroupFactorProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String ResourceGroup
      {
        get { return ResourceGroupProperty.GetDescriptor().GetValue(parent); }
        set { ResourceGroupProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String ResourceGroupBase
      {
        get { return ResourceGroupBaseProperty.GetDescriptor().GetValue(parent); }
        set { ResourceGroupBaseProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String ResourceAllocation
      {
        get { return ResourceAllocationProperty.GetDescriptor().GetValue(parent); }
        set { ResourceAllocationProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String ResourceAllocationBase
      {
        get { return ResourceAllocationBaseProperty.GetDescriptor().GetValue(parent); }
        set { ResourceAllocationBaseProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String PricingSheet
      {
        get { return PricingSheetProperty.GetDescriptor().GetValue(parent); }
        set { PricingSheetProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String PricingSheetBase
      {
        get { return PricingSheetBaseProperty.GetDescriptor().GetValue(parent); }
        set { PricingSheetBaseProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String TPEFactors
      {
        get { return TPEFactorsProperty.GetDescriptor().GetValue(parent); }
        set { TPEFactorsProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String PricingSheetBestCase
      {
        get { return PricingSheetBestCaseProperty.GetDescriptor().GetValue(parent); }
        set { PricingSheetBestCaseProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String PricingSheetWorstCase
      {
        get { return PricingSheetWorstCaseProperty.GetDescriptor().GetValue(parent); }
        set { PricingSheetWorstCaseProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String PricingSheetExpected
      {
        get { return PricingSheetExpectedProperty.GetDescriptor().GetValue(parent); }
        set { PricingSheetExpectedProperty.GetDescriptor().SetValue(parent, value); }
      }

      public String FormulaSplit
      {
        get { return FormulaSplitProperty.GetDescriptor().GetValue(parent); }
        set { FormulaSplitProperty.GetDescriptor().SetValue(parent, value); }
      }

      /// <summary>
      /// The prefix descriptor is a NamePartProperty, not a WorksheetProperty. It is therefore
      /// absent from Properties and takes no part in the duplicate-name check.
      /// </summary>
      public String ComparisonPrefix
      {
        get { return ComparisonPrefixProperty.GetDescriptor().GetValue(parent); }
        set { ComparisonPrefixProperty.GetDescriptor().SetValue(parent, value); }
      }

      /// <summary>
      /// The separator, like the prefix, is absent from Properties. Its length still counts toward
      /// the 31-character total checked for every other part.
      /// </summary>
      public String ComparisonPrefixSeparator
      {
        get { return ComparisonPrefixSeparatorProperty.GetDescriptor().GetValue(parent); }
        set { ComparisonPrefixSeparatorProperty.GetDescriptor().SetValue(parent, value); }
      }

      #endregion


      #region Operations

      /// <summary>
      /// Resets every worksheet name, the prefix and the separator to fixed defaults inside one
      /// synchronization scope. Names of unsupported sheets are reset as well.
      /// </summary>
      public void RestoreDefaults()
      {
        using (Workspace.SynchronizationScope scope = parent.OpenSynchronizationScope())
        {
          // Puts the parent into edit mode before its buffer is written directly.
          parent.EnsureIsEditing();

          // Writes go straight to the buffer rather than through the descriptors, so none of the
          // length, character or duplicate checks run on these literals.
          var buffer = parent.dataBuffer;

          buffer.WorksheetRateBands = "Rate Bands";
          buffer.WorksheetDirectRates = "Direct Rates";
          buffer.WorksheetDirectRatesExpected = "Direct Rates Expected";
          buffer.WorksheetBurdenRates = "Indirect Rates";
          buffer.WorksheetBurdenRatesExpected = "Indirect Rates Expected";
          buffer.WorksheetExchangeRates = "Exchange Rates";
          buffer.WorksheetScheduledRates = "Scheduled Rates";
          buffer.WorksheetRateCard = "Rate Card";
          buffer.WorksheetAccountingCalendar = "Accounting Calendars";
          buffer.WorksheetWorkSchedule = "Work Schedules";
          buffer.WorksheetBurdenCap = "Indirect Caps";
          buffer.WorksheetCapFactor = "Cap Factors";
          buffer.WorksheetFormula = "Formula";
          buffer.WorksheetTravelRates = "Travel Rates";
          buffer.WorksheetTravel = "Travel";
          buffer.WorksheetMaterial = "Material";
          buffer.WorksheetGroupFactors = "CER Factors";
          buffer.WorksheetResourceGroups = "CERs";
          buffer.WorksheetResourceGroupBase = "CER Base";
          buffer.WorksheetResourceAllocations = "Allocations";
          buffer.WorksheetResourceAllocationBase = "Allocation Base";
          buffer.WorksheetPricing = "P";
          buffer.WorksheetPricingBase = "P Base";
          buffer.WorksheetTPEFactors = "TPE Factors";
          buffer.WorksheetPricingBestCase = "P Best";
          buffer.WorksheetPricingWorstCase = "P Worst";
          buffer.WorksheetPricingExpected = "P Expected";
          buffer.WorksheetFormulaSplit = "F";
          buffer.ComparisonWorksheetPrefix = "C";
          buffer.ComparisonWorksheetPrefixSeparator = "-";

          ((ICoreObject)parent).InvalidateRules();
          // Signals the content change once, after all the names have been written, inside the
          // same scope.
          parent.ContentChanged();
        }
      }

      #endregion


      #region Descriptors

      /// <summary>
      /// Holds the supported worksheet descriptors, filtered once from 28 candidates when the type
      /// initializes. Because it is static readonly, the DataModel support flags are read at that
      /// time only. GetNameLength and ValidateDuplicate both iterate this array.
      /// </summary>
      public static readonly WorksheetProperty[] Properties = Algorithms.ToArray(new WorksheetProperty[]
      {
          WorksheetNames.RateBandProperty.GetDescriptor(),
          WorksheetNames.DirectRateProperty.GetDescriptor(),
          WorksheetNames.DirectRateExpectedProperty.GetDescriptor(),
          WorksheetNames.BurdenRateProperty.GetDescriptor(),
          WorksheetNames.BurdenRateExpectedProperty.GetDescriptor(),
          WorksheetNames.ExchangeRateProperty.GetDescriptor(),
          WorksheetNames.ScheduledRateProperty.GetDescriptor(),
          WorksheetNames.RateCardProperty.GetDescriptor(),
          WorksheetNames.AccountingCalendarProperty.GetDescriptor(),
          WorksheetNames.WorkScheduleProperty.GetDescriptor(),
          WorksheetNames.BurdenCapProperty.GetDescriptor(),
          WorksheetNames.CapFactorProperty.GetDescriptor(),
          WorksheetNames.FormulaProperty.GetDescriptor(),
          WorksheetNames.TravelRateProperty.GetDescriptor(),
          WorksheetNames.TravelProperty.GetDescriptor(),
          WorksheetNames.MaterialProperty.GetDescriptor(),
          WorksheetNames.GroupFactorProperty.GetDescriptor(),
          WorksheetNames.ResourceGroupProperty.GetDescriptor(),
          WorksheetNames.ResourceGroupBaseProperty.GetDescriptor(),
          WorksheetNames.ResourceAllocationProperty.GetDescriptor(),
          WorksheetNames.ResourceAllocationBaseProperty.GetDescriptor(),
          WorksheetNames.PricingSheetProperty.GetDescriptor(),
          WorksheetNames.PricingSheetBaseProperty.GetDescriptor(),
          WorksheetNames.TPEFactorsProperty.GetDescriptor(),
          WorksheetNames.PricingSheetBestCaseProperty.GetDescriptor(),
          WorksheetNames.PricingSheetWorstCaseProperty.GetDescriptor(),
          WorksheetNames.PricingSheetExpectedProperty.GetDescriptor(),
          WorksheetNames.FormulaSplitProperty.GetDescriptor()
			}.Where(e => e.IsSupported));

      /// <summary>
      /// The base for every sheet-name part. A composed name is counted as prefix plus separator
      /// plus the longest supported worksheet name plus reserved characters, and each part's
      /// allowed length is derived from that total.
      /// </summary>
      public abstract class NamePartProperty : BOPlainTextPropertyDescriptor<ReportDefaults>
      {
				#region Constants

				/// <summary>
				/// The upper bound on the full composed length that CoreGetMaxLength enforces for
				/// every part.
				/// </summary>
				internal const Int32 MaxSheetNameLength = 31;
				internal const Int32 MinPrefixLength = 1;
				internal const Int32 MaxPrefixLength = 5;
				internal const Int32 MinPrefixSeparatorLength = 0;
				internal const Int32 MaxPrefixSeparatorLength = 5;
				internal const Int32 SplitReservedLength = 1;
				internal const Int32 AutoNumberLength = 2;
				/// <summary>
				/// Equals 1 + 2 = 3 characters, held back from the 31-character total alongside the
				/// prefix, separator and longest name.
				/// </summary>
				internal const Int32 ReservedLength = SplitReservedLength + AutoNumberLength;
				/// <summary>
				/// Equals 31 minus the minimum prefix (1), the minimum separator (0) and the
				/// reserved length (3). WorksheetProperty returns it as its context-free maximum.
				/// </summary>
				internal const Int32 MaxNameLenght = 27;

				#endregion

				internal NamePartProperty(BOPropertyId id)
          : base(id)
        {
        }

        /// <summary>
        /// Parts are required unless a subclass overrides this; the separator descriptor does.
        /// </summary>
        protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
        { 
          return true; 
        }

        /// <summary>
        /// Sealed. Without a component the limit is the fixed per-kind cap from GetMaxLength: 27
        /// for worksheet names and 5 for the prefix and separator.
        /// </summary>
        protected sealed override Int32 CoreGetMaxLength(IComponentContext context)
        {
					return this.GetMaxLength();
        }

				/// <summary>
				/// With a component, the limit is 31 minus everything except this part. Example:
				/// prefix "C" (1), separator "-" (1) and a longest name of 20 give a total of 20 +
				/// 2 + 3 = 25. A worksheet name may then take 31 - 5 = 26 characters and the prefix
				/// 31 - 24 = 7.
				/// </summary>
				protected override Int32 CoreGetMaxLength(ReportDefaults component)
				{
					return MaxSheetNameLength - (this.GetTotalLength(component) - this.GetPartLength(component));
				}

				/// <summary>
				/// Each concrete part supplies its own fixed cap here.
				/// </summary>
				protected abstract Int32 GetMaxLength();						


				/// <summary>
				/// By default a part's length is its own current value. The prefix and separator
				/// use this; worksheet names override it.
				/// </summary>
				protected virtual Int32 GetPartLength(ReportDefaults component)
				{
					return (this.GetValue(component).Length);
				}

				/// <summary>
				/// Adds the current prefix, separator, longest name and 3 reserved characters. The
				/// result is the same for every part, so CoreGetMaxLength subtracts only the part
				/// being sized.
				/// </summary>
				protected Int32 GetTotalLength(ReportDefaults component)
				{
					return 
						component.dataBuffer.ComparisonWorksheetPrefix.Length +
					  component.dataBuffer.ComparisonWorksheetPrefixSeparator.Length +
					  this.GetNameLength(component) +
					  ReservedLength;
				}			

					

				/// <summary>
				/// Returns the length of the longest value among the supported sheets only, or 0
				/// when Properties is empty.
				/// </summary>
				protected Int32 GetNameLength(ReportDefaults component)
				{
					Int32 length = 0;

					foreach (var property in Properties)
					{
						length = Math.Max(length, property.GetValue(component).Length);
					}

					return length;		 
				}

				/// <summary>
				/// The base checks run first, and an empty value stops here. This lets an optional
				/// part such as the separator be blank while still skipping the character checks.
				/// </summary>
				protected sealed override void EnsureValidValue(ReportDefaults component, BOPropertyValue<String> value)
				{
					base.EnsureValidValue(component, value);

					if (value.IsEmpty)
						return;

					this.EnsureValidValueCore(component, value.Value);
				}

				/// <summary>
				/// Overridable hook that WorksheetProperty extends. The character check always runs
				/// first.
				/// </summary>
				protected virtual void EnsureValidValueCore(ReportDefaults component, String value)
				{
					this.ValidateCharacters(component, value);
				}

				/// <summary>
				/// Throws on the first forbidden character found. The message lists the whole
				/// forbidden set so the user sees every disallowed character at once.
				/// </summary>
				private void ValidateCharacters(ReportDefaults component, String value)
				{
					const String invalidChars = @"/\*?[]:'";

					for (int i = 0; i < invalidChars.Length; i++)
					{
						char invalidChar = invalidChars[i];

						if (Algorithms.Contains(value, invalidChar))
							throw BOPropertyExceptions.InvalidValue(component, this, value, String.Format(BOPropertyExceptionMessage.InvalidStringEntry, invalidChars));
					}

				}			

			}

			/// <summary>
			/// The descriptor for one worksheet name. It adds a duplicate check and a support flag,
			/// and its length limit depends on the longest sibling name rather than on its own
			/// value.
			/// </summary>
			public abstract class WorksheetProperty : NamePartProperty
      {
        internal WorksheetProperty(BOPropertyId id)
          : base(id)
        {
        }

				/// <summary>
				/// A context-free cap of 27 applies to every worksheet name.
				/// </summary>
				protected sealed override Int32 GetMaxLength()
				{
					return MaxNameLenght;
				}

				/// <summary>
				/// Counts the longest name instead of this one. Every sheet therefore gets the same
				/// limit, which is 26 for prefix "C" and separator "-": 31 minus 1, 1 and 3.
				/// </summary>
				protected sealed override Int32 GetPartLength(ReportDefaults component)
				{
					return this.GetNameLength(component);
				}

				/// <summary>
				/// Characters are checked before uniqueness, so a value with a forbidden character
				/// fails on that check first.
				/// </summary>
				protected sealed override void EnsureValidValueCore(ReportDefaults component, String value)
				{
					base.EnsureValidValueCore(component, value);
					this.ValidateDuplicate(component, value);
				}			

				/// <summary>
				/// Rejects a value equal to any other supported sheet's name, ignoring case under
				/// the invariant culture. For example, "rate card" clashes with "Rate Card".
				/// Unsupported sheets are not in Properties and are never compared.
				/// </summary>
				private void ValidateDuplicate(ReportDefaults component, String value)
				{
					foreach (var property in Properties)
					{
						if (property.Id == this.Id)
							continue;

						if (property.GetValue(component).Equals(value, StringComparison.InvariantCultureIgnoreCase))
							throw BOPropertyExceptions.InvalidValue(component, this, value, BOExceptionMessage.UniquenessViolated_Name);
					}
				}

        /// <summary>
        /// Always true unless a subclass overrides it. It decides membership in Properties and
        /// whether the property is reported as undefined.
        /// </summary>
        public virtual Boolean IsSupported { get { return true; } }

        /// <summary>
        /// A sheet whose feature is unsupported is reported as undefined rather than simply hidden.
        /// </summary>
        protected override BOPropertyAttribute<Boolean> CoreIsUndefined(IComponentContext context)
        {
          return !IsSupported;
        }
      }

      /// <summary>
      /// Each concrete descriptor below follows the same pattern: a private constructor, one static
      /// shared instance, and a GetDescriptor that hides the base member with new. CoreGetValue and
      /// CoreSetValue map to a single buffer field.
      /// </summary>
      public sealed class RateBandProperty : WorksheetProperty
      {
        public static new RateBandProperty GetDescriptor() { return sharedDescriptor; }
        private RateBandProperty()
          : base(PropertyIds.WorksheetRateBand)
        {
        }

        /// <summary>
        /// Present only when the data model supports rate bands. Otherwise it is filtered out of
        /// Properties and reported as undefined.
        /// </summary>
        public override bool IsSupported { get { return DataModel.SupportsRateBand; } }
				

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetRateBands;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetRateBands = value.Value;
        }

        private readonly static RateBandProperty sharedDescriptor = new RateBandProperty();
      }

      /// <summary>
      /// Does not override IsSupported, so this sheet is always in Properties and always counts
      /// toward the longest name and the duplicate check.
      /// </summary>
      public sealed class DirectRateProperty : WorksheetProperty
      {
        public static new DirectRateProperty GetDescriptor() { return sharedDescriptor; }
        private DirectRateProperty()
          : base(PropertyIds.WorksheetDirectRate)
        {
        }
				
        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetDirectRates;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetDirectRates = value.Value;
        }

        private readonly static DirectRateProperty sharedDescriptor = new DirectRateProperty();
      }

			public sealed class DirectRateExpectedProperty : WorksheetProperty
			{
				public static new DirectRateExpectedProperty GetDescriptor() { return sharedDescriptor; }
				private DirectRateExpectedProperty()
					: base(PropertyIds.WorksheetDirectRateExpected)
				{
				}

				/// <summary>
				/// Shares the TPE rate-table flag with BurdenRateExpectedProperty, so these two
				/// sheets appear or disappear together.
				/// </summary>
				public override bool IsSupported { get { return DataModel.SupportsTPERateTable; } }

				protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
				{
					return component.dataBuffer.WorksheetDirectRatesExpected;
				}

				protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
				{
					component.dataBuffer.WorksheetDirectRatesExpected = value.Value;
				}

				private readonly static DirectRateExpectedProperty sharedDescriptor = new DirectRateExpectedProperty();
			}
			
			public sealed class BurdenRateProperty : WorksheetProperty
      {
        public static new BurdenRateProperty GetDescriptor() { return sharedDescriptor; }
        private BurdenRateProperty()
          : base(PropertyIds.WorksheetBurdenRate)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetBurdenRates;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetBurdenRates = value.Value;
        }

        private readonly static BurdenRateProperty sharedDescriptor = new BurdenRateProperty();
      }

			public sealed class BurdenRateExpectedProperty : WorksheetProperty
			{
				public static new BurdenRateExpectedProperty GetDescriptor() { return sharedDescriptor; }
				private BurdenRateExpectedProperty()
					: base(PropertyIds.WorksheetBurdenRateExpected)
				{
				}

				public override bool IsSupported { get { return DataModel.SupportsTPERateTable; } }

				protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
				{
					return component.dataBuffer.WorksheetBurdenRatesExpected;
				}

				protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
				{
					component.dataBuffer.WorksheetBurdenRatesExpected = value.Value;
				}

				private readonly static BurdenRateExpectedProperty sharedDescriptor = new BurdenRateExpectedProperty();
			}

			public sealed class ExchangeRateProperty : WorksheetProperty
      {
        public static new ExchangeRateProperty GetDescriptor() { return sharedDescriptor; }
        private ExchangeRateProperty()
          : base(PropertyIds.WorksheetExchangeRate)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetExchangeRates;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetExchangeRates = value.Value;
        }

        private readonly static ExchangeRateProperty sharedDescriptor = new ExchangeRateProperty();
      }

      public sealed class ScheduledRateProperty : WorksheetProperty
      {
        public static new ScheduledRateProperty GetDescriptor() { return sharedDescriptor; }
        private ScheduledRateProperty()
          : base(PropertyIds.WorksheetScheduledRate)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetScheduledRates;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetScheduledRates = value.Value;
        }

        private readonly static ScheduledRateProperty sharedDescriptor = new ScheduledRateProperty();
      }

      public sealed class RateCardProperty : WorksheetProperty
      {
        public static new RateCardProperty GetDescriptor() { return sharedDescriptor; }
        private RateCardProperty()
          : base(PropertyIds.WorksheetRateCard)
        {
        }

        /// <summary>
        /// Included only when the data model supports rate cards.
        /// </summary>
        public override bool IsSupported { get { return DataModel.SupportsRateCard; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetRateCard;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetRateCard = value.Value;
        }

        private readonly static RateCardProperty sharedDescriptor = new RateCardProperty();
      }

      public sealed class AccountingCalendarProperty : WorksheetProperty
      {
        public static new AccountingCalendarProperty GetDescriptor() { return sharedDescriptor; }
        private AccountingCalendarProperty()
          : base(PropertyIds.WorksheetAccountingCalendar)
        {
        }

        public override bool IsSupported { get { return DataModel.SupportsAccountingCalendar; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetAccountingCalendar;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetAccountingCalendar = value.Value;
        }

        private readonly static AccountingCalendarProperty sharedDescriptor = new AccountingCalendarProperty();
      }

      public sealed class WorkScheduleProperty : WorksheetProperty
      {
        public static new WorkScheduleProperty GetDescriptor() { return sharedDescriptor; }
        private WorkScheduleProperty()
          : base(PropertyIds.WorksheetWorkSchedule)
        {
        }

        public override bool IsSupported { get { return DataModel.SupportsWorkSchedule; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetWorkSchedule;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetWorkSchedule = value.Value;
        }

        private readonly static WorkScheduleProperty sharedDescriptor = new WorkScheduleProperty();
      }

      public sealed class BurdenCapProperty : WorksheetProperty
      {
        public static new BurdenCapProperty GetDescriptor() { return sharedDescriptor; }
        private BurdenCapProperty()
          : base(PropertyIds.WorksheetBurdenCap)
        {
        }

        public override bool IsSupported { get { return DataModel.SupportsBurdenCap; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetBurdenCap;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetBurdenCap = value.Value;
        }

        private readonly static BurdenCapProperty sharedDescriptor = new BurdenCapProperty();
      }

      public sealed class CapFactorProperty : WorksheetProperty
      {
        public static new CapFactorProperty GetDescriptor() { return sharedDescriptor; }
        private CapFactorProperty()
          : base(PropertyIds.WorksheetCapFactor)
        {
        }

        /// <summary>
        /// Keyed to SupportsBurdenCap rather than a flag of its own. That flag controls five
        /// sheets: BurdenCap, CapFactor, ResourceGroupBase, ResourceAllocationBase and
        /// PricingSheetBase.
        /// </summary>
        public override bool IsSupported { get { return DataModel.SupportsBurdenCap; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetCapFactor;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetCapFactor = value.Value;
        }

        private readonly static CapFactorProperty sharedDescriptor = new CapFactorProperty();
      }

      public sealed class FormulaProperty : WorksheetProperty
      {
        public static new FormulaProperty GetDescriptor() { return sharedDescriptor; }
        private FormulaProperty()
          : base(PropertyIds.WorksheetFormula)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetFormula;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetFormula = value.Value;
        }

        private readonly static FormulaProperty sharedDescriptor = new FormulaProperty();
      }

      public sealed class TravelRateProperty : WorksheetProperty
      {
        public static new TravelRateProperty GetDescriptor() { return sharedDescriptor; }
        private TravelRateProperty()
          : base(PropertyIds.WorksheetTravelRate)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetTravelRates;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetTravelRates = value.Value;
        }

        private readonly static TravelRateProperty sharedDescriptor = new TravelRateProperty();
      }

      public sealed class TravelProperty : WorksheetProperty
      {
        public static new TravelProperty GetDescriptor() { return sharedDescriptor; }
        private TravelProperty()
          : base(PropertyIds.WorksheetTravel)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetTravel;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetTravel = value.Value;
        }

        private readonly static TravelProperty sharedDescriptor = new TravelProperty();
      }

      public sealed class MaterialProperty : WorksheetProperty
      {
        public static new MaterialProperty GetDescriptor() { return sharedDescriptor; }
        private MaterialProperty()
          : base(PropertyIds.WorksheetMaterial)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetMaterial;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetMaterial = value.Value;
        }

        private readonly static MaterialProperty sharedDescriptor = new MaterialProperty();
      }

      public sealed class GroupFactorProperty : WorksheetProperty
      {
        public static new GroupFactorProperty GetDescriptor() { return sharedDescriptor; }
        private GroupFactorProperty()
          : base(PropertyIds.WorksheetGroupFactor)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetGroupFactors;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetGroupFactors = value.Value;
        }

        private readonly static GroupFactorProperty sharedDescriptor = new GroupFactorProperty();
      }

      public sealed class ResourceGroupProperty : WorksheetProperty
      {
        public static new ResourceGroupProperty GetDescriptor() { return sharedDescriptor; }
        private ResourceGroupProperty()
          : base(PropertyIds.WorksheetResourceGroup)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetResourceGroups;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetResourceGroups = value.Value;
        }

        private readonly static ResourceGroupProperty sharedDescriptor = new ResourceGroupProperty();
      }

      public sealed class ResourceGroupBaseProperty : WorksheetProperty
      {
        public static new ResourceGroupBaseProperty GetDescriptor() { return sharedDescriptor; }
        private ResourceGroupBaseProperty()
          : base(PropertyIds.WorksheetResourceGroupBase)
        {
        }

        /// <summary>
        /// Another of the sheets tied to SupportsBurdenCap. Turning that flag off removes it from
        /// Properties, which can shorten the longest-name length.
        /// </summary>
        public override bool IsSupported { get { return DataModel.SupportsBurdenCap; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetResourceGroupBase;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetResourceGroupBase = value.Value;
        }

        private readonly static ResourceGroupBaseProperty sharedDescriptor = new ResourceGroupBaseProperty();
      }

      public sealed class ResourceAllocationProperty : WorksheetProperty
      {
        public static new ResourceAllocationProperty GetDescriptor() { return sharedDescriptor; }
        private ResourceAllocationProperty()
          : base(PropertyIds.WorksheetResourceAllocation)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetResourceAllocations;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetResourceAllocations = value.Value;
        }

        private readonly static ResourceAllocationProperty sharedDescriptor = new ResourceAllocationProperty();
      }

      public sealed class ResourceAllocationBaseProperty : WorksheetProperty
      {
        public static new ResourceAllocationBaseProperty GetDescriptor() { return sharedDescriptor; }
        private ResourceAllocationBaseProperty()
          : base(PropertyIds.WorksheetResourceAllocationBase)
        {
        }

        public override bool IsSupported { get { return DataModel.SupportsBurdenCap; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetResourceAllocationBase;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetResourceAllocationBase = value.Value;
        }

        private readonly static ResourceAllocationBaseProperty sharedDescriptor = new ResourceAllocationBaseProperty();
      }

      public sealed class PricingSheetProperty : WorksheetProperty
      {
        public static new PricingSheetProperty GetDescriptor() { return sharedDescriptor; }
        private PricingSheetProperty()
          : base(PropertyIds.WorksheetPricing)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetPricing;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetPricing = value.Value;
        }

        private readonly static PricingSheetProperty sharedDescriptor = new PricingSheetProperty();
      }

      public sealed class PricingSheetBaseProperty : WorksheetProperty
      {
        public static new PricingSheetBaseProperty GetDescriptor() { return sharedDescriptor; }
        private PricingSheetBaseProperty()
          : base(PropertyIds.WorksheetPricingBase)
        {
        }

        public override bool IsSupported { get { return DataModel.SupportsBurdenCap; } }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetPricingBase;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetPricingBase = value.Value;
        }

        private readonly static PricingSheetBaseProperty sharedDescriptor = new PricingSheetBaseProperty();
      }

      public sealed class TPEFactorsProperty : WorksheetProperty
      {
        public static new TPEFactorsProperty GetDescriptor() { return sharedDescriptor; }
        private TPEFactorsProperty()
          : base(PropertyIds.WorksheetTPEFactors)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetTPEFactors;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetTPEFactors = value.Value;
        }

        private readonly static TPEFactorsProperty sharedDescriptor = new TPEFactorsProperty();
      }

      public sealed class PricingSheetBestCaseProperty : WorksheetProperty
      {
        public static new PricingSheetBestCaseProperty GetDescriptor() { return sharedDescriptor; }
        private PricingSheetBestCaseProperty()
          : base(PropertyIds.WorksheetPricingBestCase)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetPricingBestCase;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetPricingBestCase = value.Value;
        }

        private readonly static PricingSheetBestCaseProperty sharedDescriptor = new PricingSheetBestCaseProperty();
      }

      public sealed class PricingSheetWorstCaseProperty : WorksheetProperty
      {
        public static new PricingSheetWorstCaseProperty GetDescriptor() { return sharedDescriptor; }
        private PricingSheetWorstCaseProperty()
          : base(PropertyIds.WorksheetPricingWorstCase)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetPricingWorstCase;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetPricingWorstCase = value.Value;
        }

        private readonly static PricingSheetWorstCaseProperty sharedDescriptor = new PricingSheetWorstCaseProperty();
      }

      public sealed class PricingSheetExpectedProperty : WorksheetProperty
      {
        public static new PricingSheetExpectedProperty GetDescriptor() { return sharedDescriptor; }
        private PricingSheetExpectedProperty()
          : base(PropertyIds.WorksheetPricingExpected)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetPricingExpected;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetPricingExpected = value.Value;
        }

        private readonly static PricingSheetExpectedProperty sharedDescriptor = new PricingSheetExpectedProperty();
      }

      /// <summary>
      /// The last entry in Properties. Any new worksheet descriptor must also be added to that
      /// array, to RestoreDefaults and to both content copies, or it will miss the shared checks.
      /// </summary>
      public sealed class FormulaSplitProperty : WorksheetProperty
      {
        public static new FormulaSplitProperty GetDescriptor() { return sharedDescriptor; }
        private FormulaSplitProperty()
          : base(PropertyIds.WorksheetFormulaSplit)
        {
        }

        protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
        {
          return component.dataBuffer.WorksheetFormulaSplit;
        }

        protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
        {
          component.dataBuffer.WorksheetFormulaSplit = value.Value;
        }

        private readonly static FormulaSplitProperty sharedDescriptor = new FormulaSplitProperty();
      }


			/// <summary>
			/// The prefix descriptor. Its part length is its own value, its cap is 5, and it is
			/// required. Trimming from the start affects how long text is shortened.
			/// </summary>
			public sealed class ComparisonPrefixProperty : NamePartProperty
			{
				public static new ComparisonPrefixProperty GetDescriptor() { return sharedDescriptor; }
				private ComparisonPrefixProperty()
					: base(PropertyIds.ComparisonWorksheetPrefix)
				{
				}

				public override TextTrimming Trimming { get { return TextTrimming.Start; } }

				protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
				{ 
					return true; 
				}

				/// <summary>
				/// The cap of 5 applies without a component. With a component, the limit also
				/// depends on the other parts, as computed in CoreGetMaxLength.
				/// </summary>
				protected override Int32 GetMaxLength()
				{
					return MaxPrefixLength;
				}				

				protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
				{
					return component.dataBuffer.ComparisonWorksheetPrefix;
				}

				protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
				{
					component.dataBuffer.ComparisonWorksheetPrefix = value.Value;
				}

				private readonly static ComparisonPrefixProperty sharedDescriptor = new ComparisonPrefixProperty();
			}

			/// <summary>
			/// The separator may be empty: it is not required, and an empty value skips the
			/// character checks in EnsureValidValue. Its length still counts toward the
			/// 31-character total.
			/// </summary>
			public sealed class ComparisonPrefixSeparatorProperty : NamePartProperty
			{
				[DebuggerStepThrough]
				public static new ComparisonPrefixSeparatorProperty GetDescriptor() { return sharedDescriptor; }
				private ComparisonPrefixSeparatorProperty()
					: base(PropertyIds.ComparisonWorksheetPrefixSeparator)
				{
				}

				/// <summary>
				/// No trimming, so surrounding spaces in the separator are kept as entered.
				/// </summary>
				public override TextTrimming Trimming { get { return TextTrimming.None; } }

				protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
				{ 
					return false; 
				}

				/// <summary>
				/// Returns MaxPrefixLength, which has the same value, 5, as
				/// MaxPrefixSeparatorLength.
				/// </summary>
				protected override Int32 GetMaxLength()
				{
					return MaxPrefixLength;
				}
				
				protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
				{
					return component.dataBuffer.ComparisonWorksheetPrefixSeparator;
				}

				protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
				{
					component.dataBuffer.ComparisonWorksheetPrefixSeparator = value.Value;
				}

				private readonly static ComparisonPrefixSeparatorProperty sharedDescriptor = new ComparisonPrefixSeparatorProperty();
			 
			}

			#endregion
		}

    #endregion

		/// <summary>
		/// An optional file name up to 255 characters. When set, it must have a valid directory
		/// part if one is present, a non-empty file name without invalid characters, and an
		/// extension.
		/// </summary>
		public sealed class ScriptFileNameProperty : BOPlainTextPropertyDescriptor<ReportDefaults>
    {
      public static ScriptFileNameProperty GetDescriptor() { return sharedDescriptor; }
      private ScriptFileNameProperty()
        : base(PropertyIds.ScriptFileName)
      {
      }

      protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
      { 
        return false; 
      }

      protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
      {
        return component.dataBuffer.ScriptFileName;
      }

      protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
      {
        component.dataBuffer.ScriptFileName = value.Value;
      }

      protected override Int32 CoreGetMaxLength(IComponentContext context)
      {
        return 255;
      }

      protected override void EnsureValidValue(ReportDefaults component, BOPropertyValue<String> value)
      {
        base.EnsureValidValue(component, value);

        // No value means nothing is configured, so the path checks are skipped.
        if (!value.HasValue)
          return;

				var fileName = value.Value;
				// A value with no directory part, such as "run.txt", yields an empty directory
				// name, so the directory check is skipped.
				var directoryName = Path.GetDirectoryName(fileName);

				if (!String.IsNullOrEmpty(directoryName))
					this.EnsureValidDirectory(component, directoryName);

				// ".txt" alone fails here, because the name without its extension is empty. "run"
				// passes this check but then fails the extension check.
				this.EnsureValidFileName(component, Path.GetFileNameWithoutExtension(fileName));
				this.EnsureValidExtension(component, fileName);
			}

			private void EnsureValidDirectory(ReportDefaults component, String dir)
			{
				if (dir.IndexOfAny(InvalidPathChars) > -1)
					throw BOPropertyExceptions.InvalidValue(component, this, dir, BOPropertyExceptionMessage.InvalidDirectory);
			}

			private void EnsureValidFileName(ReportDefaults component, String fileName)
			{
				if (String.IsNullOrEmpty(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) > -1)
					throw BOPropertyExceptions.InvalidValue(component, this, fileName, BOPropertyExceptionMessage.InvalidFileName);
			}

			private void EnsureValidExtension(ReportDefaults component, String fileName)
			{
				if (!Path.HasExtension(fileName))
					throw BOPropertyExceptions.InvalidValue(component, this, fileName, BOPropertyExceptionMessage.NoFileNameExtension);
			}

			private readonly static ScriptFileNameProperty sharedDescriptor = new ScriptFileNameProperty();
			/// <summary>
			/// Adds the wildcards * and ? to the platform's invalid path characters, so a directory
			/// such as "out*" is rejected.
			/// </summary>
			private readonly static Char[] InvalidPathChars = ArrayHelper.Combine(new[] { '*', '?' }, Path.GetInvalidPathChars());
		}

		/// <summary>
		/// Descriptor for the standard header lines. Set and get both copy exactly
		/// RptHeaders.Length entries, so neither the incoming nor the returned array aliases the
		/// buffer.
		/// </summary>
		public sealed class RptStdHeadProperty : BOPropertyDescriptor<ReportDefaults, String[]>
    {
      public static RptStdHeadProperty GetDescriptor() { return sharedDescriptor; }
      private RptStdHeadProperty()
        : base(PropertyIds.RptHeadLines)
      {
      }

      protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String[]> value)
      {
				// One line longer than 50 characters rejects the whole array before anything is
				// copied, so the buffer is never left partly updated.
				if (ArrayUtils.GetMaxItemLength(value.Value) > 50)
					throw new BOPropertyException(component, this);

				// Copies into the buffer's existing array. The incoming array must have at least
				// RptHeaders.Length entries; any extra entries are ignored.
				Array.Copy(value.Value, component.dataBuffer.RptStdTitle, CoreSystemSettingsData.RptHeaders.Length);
      }

      protected override BOPropertyValue<String[]> CoreGetValue(ReportDefaults component)
      {
				// Every read allocates a new array, so callers cannot change the buffer through a
				// returned array.
				String[] value = new String[CoreSystemSettingsData.RptHeaders.Length];
				Array.Copy(component.dataBuffer.RptStdTitle, value, CoreSystemSettingsData.RptHeaders.Length);

        return value;
      }

      private readonly static RptStdHeadProperty sharedDescriptor = new RptStdHeadProperty();
    }

		/// <summary>
		/// Mirrors RptStdHeadProperty with the same 50-character limit and the same copy-in and
		/// copy-out rules, applied to the comparison header buffer.
		/// </summary>
		public sealed class RptCompHeadProperty : BOPropertyDescriptor<ReportDefaults, String[]>
		{
			public static RptCompHeadProperty GetDescriptor() { return sharedDescriptor; }
			private RptCompHeadProperty()
				: base(PropertyIds.RptCompHeadLines)
			{
			}

			protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String[]> value)
			{
				if (ArrayUtils.GetMaxItemLength(value.Value) > 50)
					throw new BOPropertyException(component, this);

				Array.Copy(value.Value, component.dataBuffer.RptCompTitle, CoreSystemSettingsData.RptHeaders.Length);
			}

			protected override BOPropertyValue<String[]> CoreGetValue(ReportDefaults component)
			{
				String[] value = new String[CoreSystemSettingsData.RptHeaders.Length];
				Array.Copy(component.dataBuffer.RptCompTitle, value, CoreSystemSettingsData.RptHeaders.Length);

				return value;
			}

			private readonly static RptCompHeadProperty sharedDescriptor = new RptCompHeadProperty();
		}

		/// <summary>
		/// A plain-text footer of up to 250 characters, with no trimming applied.
		/// </summary>
		public sealed class RptFooterProperty : BOTextPropertyDescriptor<ReportDefaults>
    {
      public static RptFooterProperty GetDescriptor() { return sharedDescriptor; }
      private RptFooterProperty() : base(PropertyIds.RptFootLines) { }

      public override TextTrimming Trimming { get { return TextTrimming.None; } }

      public override TextFormatType FormatType { get { return TextFormatType.Plain; } }

      protected override Int32 CoreGetMaxLength(IComponentContext context)
      {
        return 250;
      }

      protected override BOPropertyValue<String> CoreGetValue(ReportDefaults component)
      {
        return component.dataBuffer.RptFooter;
      }

      protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<String> value)
      {
        component.dataBuffer.RptFooter = value.Value;
      }

      private readonly static RptFooterProperty sharedDescriptor = new RptFooterProperty();
    }

    /// <summary>
    /// Maps the top-level property ids, plus the prefix and separator ids, to their shared
    /// descriptors. Any other id, including each individual worksheet-name id, falls through to the
    /// base lookup.
    /// </summary>
    private sealed class Descriptor : BODescriptor
    {
      public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
      {
        if (propertyId == PropertyIds.PrintBurRatesAndBases)
          return ReportDefaults.PrintBurRatesAndBasesProperty.GetDescriptor();
        else if (propertyId == PropertyIds.AverageBurRateDecimals)
          return ReportDefaults.AverageBurRateDecimalsProperty.GetDescriptor();
        else if (propertyId == PropertyIds.ScriptFileName)
          return ReportDefaults.ScriptFileNameProperty.GetDescriptor();
        else if (propertyId == PropertyIds.CRWFullPricing)
          return ReportDefaults.CRWFullPricingProperty.GetDescriptor();
        else if (propertyId == PropertyIds.CRWUseBidCurrency)
          return ReportDefaults.CRWUseBidCurrencyProperty.GetDescriptor();
        else if (propertyId == PropertyIds.RptHeadLines)
          return RptStdHeadProperty.GetDescriptor();
				else if (propertyId == PropertyIds.RptCompHeadLines)
					return RptCompHeadProperty.GetDescriptor();
				else if (propertyId == PropertyIds.RptFootLines)
          return RptFooterProperty.GetDescriptor();
				else if (propertyId == PropertyIds.ComparisonWorksheetPrefix)
					return WorksheetNames.ComparisonPrefixProperty.GetDescriptor();
				else if (propertyId == PropertyIds.ComparisonWorksheetPrefixSeparator)
					return WorksheetNames.ComparisonPrefixSeparatorProperty.GetDescriptor(); 
				else
          return base.GetPropertyDescriptor(propertyId);
      }
    }

    /// <summary>
    /// A boolean descriptor backed directly by the buffer field that UpdateContent and PushContent
    /// copy.
    /// </summary>
    public sealed class PrintBurRatesAndBasesProperty : BOBooleanPropertyDescriptor<ReportDefaults>
    {
      public static PrintBurRatesAndBasesProperty GetDescriptor() { return sharedDescriptor; }
      private PrintBurRatesAndBasesProperty()
        : base(Model.General.PropertyIds.PrintBurRatesAndBases)
      {
      }

      protected override BOPropertyValue<Boolean> CoreGetValue(ReportDefaults component)
      {
        return component.dataBuffer.PrintBurRateAndBases;
      }

      protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<Boolean> value)
      {
        component.dataBuffer.PrintBurRateAndBases = value.Value;
      }

      private readonly static PrintBurRatesAndBasesProperty sharedDescriptor = new PrintBurRatesAndBasesProperty();
    }

    /// <summary>
    /// A required byte setting held in the buffer. The range below limits it to a small number of
    /// decimal places.
    /// </summary>
    public sealed class AverageBurRateDecimalsProperty : BOIntegerPropertyDescriptor<ReportDefaults, Byte>
    {
      public static AverageBurRateDecimalsProperty GetDescriptor() { return sharedDescriptor; }
      private AverageBurRateDecimalsProperty()
        : base(Model.General.PropertyIds.AverageBurRateDecimals)
      {
      }

      protected override BOPropertyAttribute<Boolean> CoreIsRequired(IComponentContext context)
      {
        return true;
      }

      protected override ValueRange<byte> CoreGetRange(IComponentContext context)
      {
        // Both bounds are inclusive, so values 0 through 6 are accepted and 7 is outside the
        // range.
        return Range(0, 6, RangeBounds.Inclusive);
      }

      protected override BOPropertyValue<Byte> CoreGetValue(ReportDefaults component)
      {
        return component.dataBuffer.AverageBurRateDecimals;
      }

      protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<Byte> value)
      {
        component.dataBuffer.AverageBurRateDecimals = value.Value;
      }

      private readonly static AverageBurRateDecimalsProperty sharedDescriptor = new AverageBurRateDecimalsProperty();
    }

    /// <summary>
    /// Boolean descriptor. The explicit cast wraps the stored bool as a property value.
    /// </summary>
    public sealed class CRWFullPricingProperty : BOBooleanPropertyDescriptor<ReportDefaults>
    {
      public static CRWFullPricingProperty GetDescriptor() { return sharedDescriptor; }
      private CRWFullPricingProperty()
        : base(PropertyIds.CRWFullPricing)
      {
      }

      protected override BOPropertyValue<bool> CoreGetValue(ReportDefaults component)
      {
        return (BOPropertyValue<bool>)component.dataBuffer.CRWFullPricing;
      }

      protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<bool> value)
      {
        component.dataBuffer.CRWFullPricing = value.Value;
      }

      private readonly static CRWFullPricingProperty sharedDescriptor = new CRWFullPricingProperty();
    }

    /// <summary>
    /// Same shape as CRWFullPricingProperty, backed by the bid-currency flag.
    /// </summary>
    public sealed class CRWUseBidCurrencyProperty : BOBooleanPropertyDescriptor<ReportDefaults>
    {
      public static CRWUseBidCurrencyProperty GetDescriptor() { return sharedDescriptor; }
      private CRWUseBidCurrencyProperty()
        : base(PropertyIds.CRWUseBidCurrency)
      {
      }

      protected override BOPropertyValue<bool> CoreGetValue(ReportDefaults component)
      {
        return (BOPropertyValue<bool>)component.dataBuffer.CRWUseBidCurrency;
      }

      protected override void CoreSetValue(ReportDefaults component, BOPropertyValue<bool> value)
      {
        component.dataBuffer.CRWUseBidCurrency = value.Value;
      }

      private readonly static CRWUseBidCurrencyProperty sharedDescriptor = new CRWUseBidCurrencyProperty();
    }

    #endregion
  }
}
