/*
 * Holds a proposal's general settings as an aggregate root: status, pricing, PBS and task id
 * naming and sorting, accounting calendar, precisions, fee and report settings. Each Update method
 * assigns one setting and returns early when the new value equals the current one. Status changes
 * also record ProposalStatusChanged. The nested Factory builds instances from defaults, from a
 * persisted snapshot, or as a copy for another proposal, and GetSnapshot maps the state back to
 * the flat snapshot form.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class ProposalGeneralInfo : AggregateRoot
  {
    /// <summary>
    /// Id of the owning proposal. It is set only by the constructor, because no Update method
    /// assigns it.
    /// </summary>
    private EntityId proposal;

    private ProposalResourceDecimalPrecision resourceDecimalPrecision;
    private ProposalStatus status;
    private double? targetPrice;
    private StandardText number;
    private StandardText manager;
    private BusinessUnit businessUnit;
    private CustomerRFQ customerRFQ;

    private PBSName pbsName;
    private PBSSortOrder pbsOrder;

    private TaskIdName taskIdName;
    private StandardMaxLength taskIdLength;
    private TaskIdSortOrder taskIdSortType;

    private TaskCustomFieldTextLink textLinkType;

    private NullableId accountingCalendar;
    private DefaultAccountHours defaultAccountHours;

    private EquivalentHeadDecimalPrecision equivalentHeadDecimalPrecision;

    private FeeBaseType feeBase;
    private double? profitFee;

    private ContractType contractType;

    private ReportSettings reportSettings;

    #region Initialization

    /// <summary>
    /// Seeds only the settings that ProposalDefaults supplies. Target price, number, manager,
    /// business unit, customer RFQ, accounting calendar, profit fee, contract type and report
    /// settings stay unset, and status comes from the chained constructor.
    /// </summary>
    private ProposalGeneralInfo(EntityId id, EntityId proposal, ProposalDefaults defaults) : this(id, proposal)
    {
      if (defaults is null) throw new ArgumentNullException(nameof(defaults));

      resourceDecimalPrecision = defaults.ResourceDecimalPrecision;

      pbsName = defaults.PBSName;
      pbsOrder = defaults.PBSSortOrder;

      taskIdName = defaults.TaskIdName;
      taskIdLength = defaults.TaskIdLength;
      taskIdSortType = defaults.TaskIdSortType;

      textLinkType = defaults.TextLinkType;

      defaultAccountHours = defaults.DefaultAccountHours;

      equivalentHeadDecimalPrecision = defaults.EquivalentHeadDecimalPrecision;
      feeBase = defaults.FeeBase;
    }

    /// <summary>
    /// Every factory path passes through here. It rejects a null proposal id and sets status to
    /// New, which CreateFrom and CopyFrom then overwrite from their source.
    /// </summary>
    private ProposalGeneralInfo(EntityId id, EntityId proposal) : base(id)
    {
      if (proposal is null) throw new ArgumentNullException(nameof(proposal));

      this.proposal = proposal;

      status = ProposalStatus.New;
    }
    #endregion

    public EntityId Proposal => proposal;

    public ProposalResourceDecimalPrecision Precision => resourceDecimalPrecision;
    /// <summary>
    /// Returning early on an equal value means a no-op update raises no change notification.
    /// </summary>
    public void Update(ProposalResourceDecimalPrecision decimalPrecision)
    {
      if (resourceDecimalPrecision == decimalPrecision) return;

      resourceDecimalPrecision = decimalPrecision;
      RaiseOnChanged();
    }

    public ProposalStatus Status => status;
    /// <summary>
    /// The previous status is captured before it is overwritten, so the recorded
    /// ProposalStatusChanged receives the old value together with this instance, which already
    /// holds the new one.
    /// </summary>
    public void Update(ProposalStatus status)
    {
      if (this.status == status) return;

      var oldStatus = this.status;
      this.status = status;

      Record(new ProposalStatusChanged(this, oldStatus));
      RaiseOnChanged();
    }

    public double? TargetPrice => targetPrice;
    public void Update(double? targetPrice)
    {
      if (this.targetPrice == targetPrice) return;

      this.targetPrice = targetPrice;
      RaiseOnChanged();
    }

    /// <summary>
    /// Number and manager both take StandardText, and Update(double?) already sets the target
    /// price, so these setters need distinct names instead of more Update overloads.
    /// </summary>
    public void UpdateNumber(StandardText number)
    {
      if (this.number == number) return;

      this.number = number;
      RaiseOnChanged();
    }

    public void UpdateManager(StandardText manager)
    {
      if (this.manager == manager) return;

      this.manager = manager;
      RaiseOnChanged();
    }

    public void Update(BusinessUnit businessUnit)
    {
      if (this.businessUnit == businessUnit) return;

      this.businessUnit = businessUnit;
      RaiseOnChanged();
    }

    public void Update(CustomerRFQ customerRFQ)
    {
      if (this.customerRFQ == customerRFQ) return;

      this.customerRFQ = customerRFQ;
      RaiseOnChanged();
    }

    public PBSName PBSName => pbsName;
    /// <summary>
    /// The PBS name and the task id name must differ, ignoring case: "wbs" is rejected while the
    /// task id name is "WBS". A null name is rejected first, and an unchanged name returns before
    /// the clash check.
    /// </summary>
    public void Update(PBSName name)
    {
      if (name is null) throw new ArgumentNullException(nameof(name));

      if (pbsName == name) return;

      if (name.Value.Equals(taskIdName.Value, StringComparison.OrdinalIgnoreCase))
        throw new PBSNameExistsAsTaskNameException(name);

      pbsName = name;
      RaiseOnChanged();
    }

    public void Update(PBSSortOrder sortOrder)
    {
      if (pbsOrder == sortOrder) return;

      pbsOrder = sortOrder;
      RaiseOnChanged();
    }

    public TaskIdName TaskIdName => taskIdName;
    /// <summary>
    /// Mirrors the PBS name rule. A new task id name equal to the current PBS name, ignoring case,
    /// throws TaskIdExistsAsPBSNameException.
    /// </summary>
    public void Update(TaskIdName newTaskIdName)
    {
      if (newTaskIdName is null) throw new ArgumentNullException(nameof(newTaskIdName));

      if (taskIdName == newTaskIdName) return;

      if (newTaskIdName.Value.Equals(pbsName.Value, StringComparison.OrdinalIgnoreCase))
        throw new TaskIdExistsAsPBSNameException(newTaskIdName);

      taskIdName = newTaskIdName;
      RaiseOnChanged();
    }

    public void Update(TaskIdSortOrder taskIdSortType)
    {
      if (this.taskIdSortType == taskIdSortType) return;

      this.taskIdSortType = taskIdSortType;
      RaiseOnChanged();
    }

    public TaskCustomFieldTextLink TextLinkType => textLinkType;
    public void Update(TaskCustomFieldTextLink textLinkType)
    {
      if (this.textLinkType == textLinkType) return;

      this.textLinkType = textLinkType;
    }

    public NullableId AccountingCalendar => accountingCalendar;
    public void Update(NullableId accountingCalendar)
    {
      if (this.accountingCalendar == accountingCalendar) return;

      this.accountingCalendar = accountingCalendar;
      RaiseOnChanged();
    }

    public DefaultAccountHours DefaultAccountHours => defaultAccountHours;
    /// <summary>
    /// The range check from 1 to 744 already ran when the DefaultAccountHours was built, so this
    /// setter does no check of its own.
    /// </summary>
    public void Update(DefaultAccountHours accountHours)
    {
      if (defaultAccountHours == accountHours) return;

      defaultAccountHours = accountHours;
      RaiseOnChanged();
    }

    public EquivalentHeadDecimalPrecision EquivalentHeadDecimalPrecision => equivalentHeadDecimalPrecision;
    public void Update(EquivalentHeadDecimalPrecision headDecimalPrecision)
    {
      if (equivalentHeadDecimalPrecision == headDecimalPrecision) return;

      equivalentHeadDecimalPrecision = headDecimalPrecision;
      RaiseOnChanged();
    }

    public FeeBaseType FeeBase => feeBase;
    public void Update(FeeBaseType feeBase)
    {
      if (this.feeBase == feeBase) return;

      this.feeBase = feeBase;
      RaiseOnChanged();
    }

    public double? ProfitFee => profitFee;
    /// <summary>
    /// This needs its own name because Update(double?) already sets the target price.
    /// </summary>
    public void UpdateProfitFee(double? profitFee)
    {
      if (this.profitFee == profitFee) return;

      this.profitFee = profitFee;
      RaiseOnChanged();
    }

    public void Update(ContractType contractType)
    {
      if (this.contractType == contractType) return;

      this.contractType = contractType;
      RaiseOnChanged();
    }

    public ReportSettings ReportSettings => reportSettings;
    public void Update(ReportSettings settings)
    {
      reportSettings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public static class Factory
    {
      /// <summary>
      /// The creation event is recorded after the constructor has applied the defaults.
      /// </summary>
      public static ProposalGeneralInfo Create(EntityId id, EntityId proposal, ProposalDefaults defaults)
      {
        var proposalGeneralInfo = new ProposalGeneralInfo(id, proposal, defaults);
        proposalGeneralInfo.Record(new ProposalGeneralInfoCreated(proposalGeneralInfo));

        return proposalGeneralInfo;
      }

      public static ProposalGeneralInfo CreateFrom(ProposalGeneralInfoSnapshot snapshot)
      {
        // Because the factory is a nested class, it can assign private fields in an object
        // initializer. Raw snapshot values become value objects here. A null calendar id maps to
        // NullableId.Null, the hour count goes through DefaultAccountHours validation, and each
        // head line entry is wrapped in a HeadLine. No event is recorded.
        var info = new ProposalGeneralInfo(snapshot.Id, snapshot.Proposal)
        {
          resourceDecimalPrecision = snapshot.ResourceDecimalPrecision,
          status = snapshot.Status,
          targetPrice = snapshot.TargetPrice,
          number = snapshot.Number,
          manager = snapshot.Manager,
          businessUnit = snapshot.BusinessUnit,
          customerRFQ = snapshot.CustomerRFQ,

          pbsName = snapshot.PBSName,
          pbsOrder = snapshot.PBSSortOrder,

          taskIdName = snapshot.TaskIdName,
          taskIdSortType = snapshot.TaskIdSortType,

          textLinkType = snapshot.TextLinkType,

          accountingCalendar = snapshot.AccountingCalendar == null ?
            NullableId.Null :
            NullableId.Create(snapshot.AccountingCalendar),
          defaultAccountHours = new DefaultAccountHours(snapshot.DefaultAccountHours),

          equivalentHeadDecimalPrecision = snapshot.EquivalentHeadDecimalPrecision,

          feeBase = snapshot.FeeBase,
          profitFee = snapshot.ProfitFee,

          contractType = snapshot.ContractType,

          reportSettings = new ReportSettings(snapshot.ReportSettings.ReportFooter,
                                              snapshot.ReportSettings.HeadLines.Select(x => new HeadLine(x)).ToArray())
        };


        return info;
      }

      public static ProposalGeneralInfo CopyFrom(ProposalGeneralInfo source,
                                                 EntityId id, EntityId proposal,
                                                 ProposalRelocator relocator)
      {
        // The copy gets the new id and proposal but keeps the source's settings. A null or empty
        // calendar stays NullableId.Null. Any other calendar id is replaced by what
        // relocator.SourceData.AccountingCalendars.Resolve returns for it. Report settings are
        // rebuilt as a new ReportSettings from the source's footer and head lines.
        var clone = new ProposalGeneralInfo(id, proposal)
        {
          resourceDecimalPrecision = source.resourceDecimalPrecision,
          status = source.Status,
          targetPrice = source.TargetPrice,
          number = source.number,
          manager = source.manager,
          businessUnit = source.businessUnit,
          customerRFQ = source.customerRFQ,

          pbsName = source.PBSName,
          pbsOrder = source.pbsOrder,

          taskIdName = source.TaskIdName,
          taskIdSortType = source.taskIdSortType,

          textLinkType = source.textLinkType,
          accountingCalendar = source.accountingCalendar == null || source.accountingCalendar.IsNull ?
            NullableId.Null :
            NullableId.Create(
              relocator.SourceData.AccountingCalendars.Resolve(source.AccountingCalendar.Value)
            ),
          defaultAccountHours = source.DefaultAccountHours,

          equivalentHeadDecimalPrecision = source.EquivalentHeadDecimalPrecision,

          feeBase = source.FeeBase,
          profitFee = source.ProfitFee,

          contractType = source.contractType,

          reportSettings = new ReportSettings(source.ReportSettings.ReportFooter, source.reportSettings.HeadLines)
        };


        // The event is recorded on the clone only, and the source aggregate gets no event.
        clone.Record(new ProposalGeneralInfoCopied(clone));

        return clone;
      }

      /// <summary>
      /// Builds from defaults the same way Create does but records no ProposalGeneralInfoCreated
      /// event.
      /// </summary>
      public static ProposalGeneralInfo Import(EntityId id, EntityId proposal, ProposalDefaults defaults) =>
        new ProposalGeneralInfo(id, proposal, defaults);
    }

    /// <summary>
    /// Flattens the state into primitives. Text value objects become their string Value, or null
    /// when unset. The calendar becomes its Nullable id, the hours become their short, and report
    /// settings produce their own snapshot. CreateFrom reads these same fields back.
    /// </summary>
    public ProposalGeneralInfoSnapshot GetSnapshot()
    {
      var snapshot = new ProposalGeneralInfoSnapshot
      {
        Id = id,
        Proposal = proposal,

        ResourceDecimalPrecision = resourceDecimalPrecision,
        Status = status,
        TargetPrice = targetPrice,
        Number = number?.Value,
        Manager = manager?.Value,
        BusinessUnit = businessUnit?.Value,
        CustomerRFQ = customerRFQ?.Value,

        PBSName = pbsName?.Value,
        PBSSortOrder = pbsOrder,

        TaskIdName = taskIdName?.Value,
        TaskIdSortType = taskIdSortType,

        TextLinkType = textLinkType,

        AccountingCalendar = accountingCalendar == null ? null : accountingCalendar.Nullable,
        DefaultAccountHours = defaultAccountHours.Value,

        EquivalentHeadDecimalPrecision = equivalentHeadDecimalPrecision,

        FeeBase = feeBase,
        ProfitFee = profitFee,
        ContractType = contractType,
        ReportSettings = reportSettings.GetSnapshot()
      };

      return snapshot;
    }
  }
}
