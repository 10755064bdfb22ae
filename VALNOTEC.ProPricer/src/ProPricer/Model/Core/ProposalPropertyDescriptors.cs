/*
 * Provides base descriptors for proposal-level references: burden pool, scheduled rate, calendar,
 * factor and work schedule. Each one except the factor descriptor is undefined in a context whose
 * proposal lacks the matching table, or whose data model lacks calendar support. After the
 * inherited checks, the burden pool, scheduled rate, factor and work schedule descriptors pass the
 * new value to a matching rule class. The override variants change only the security target they
 * report.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.Core {
  #region BOProposalBurdenPoolPropertyDescriptor

  public abstract class BOProposalBurdenPoolPropertyDescriptor<TObject> :
      BOReferencePropertyDescriptor<TObject, BurdenPool> where TObject : IBOComponent {
    private protected BOProposalBurdenPoolPropertyDescriptor(BOPropertyId id = null) :
        base(id ?? PropertyIds.BurdenPool) { }
    /// <summary>
    /// Undefined in any context whose proposal has no actual burden rate table.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) =>
        context.Proposal.ActualBurdenRateTable == null;
    protected override void EnsureValidValue(TObject component, BOPropertyValue<BurdenPool> value) {
      base.EnsureValidValue(component, value);
      // The inherited reference checks run first. The rule then receives value.Value with no
      // emptiness check here, so the rule handles empty values.
      BOProposalBurdenPoolRule.EnsureValidValue(this, component, value.Value);
    }
  }

  public abstract class BOProposalBurdenPoolOverridePropertyDescriptor<TObject> :
      BOProposalBurdenPoolPropertyDescriptor<TObject> where TObject : IBOComponent {
    private protected BOProposalBurdenPoolOverridePropertyDescriptor(BOPropertyId id = null) :
        base(id) { }
    /// <summary>
    /// Same rules as the plain burden pool descriptor; only the security target differs, so editing
    /// is governed by OverrideBurdenPool.
    /// </summary>
    protected override SecurityTarget GetSecurityTarget() => SecurityTarget.OverrideBurdenPool;
  }
  #endregion

  #region BOProposalScheduledRatePropertyDescriptor

  public abstract class BOProposalScheduledRatePropertyDescriptor<TObject> :
      BOReferencePropertyDescriptor<TObject, ScheduledRateTableElement> where TObject : IBOComponent {
    /// <summary>
    /// There is no default id, so each subclass must name its scheduled-rate property.
    /// </summary>
    internal BOProposalScheduledRatePropertyDescriptor(BOPropertyId id) : base(id) { }
    /// <summary>
    /// Undefined in any context whose proposal has no scheduled rate table.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => context.Proposal.ScheduledRateTable == null;
    protected override void EnsureValidValue(TObject component, BOPropertyValue<ScheduledRateTableElement> value) {
      base.EnsureValidValue(component, value);
      // Runs after the inherited checks; the rule receives the value without an emptiness check
      // here.
      BOProposalScheduledRateRule.EnsureValidValue(this, component, value.Value);
    }
  }
  #endregion

  #region BOCalendarOverridePropertyDescriptor
  public abstract class BOCalendarOverridePropertyDescriptor<TObject> :
      BOCalendarPropertyDescriptor<TObject> where TObject : IBOComponent {
    private protected BOCalendarOverridePropertyDescriptor(BOPropertyId id = null) : base(id) { }
    /// <summary>
    /// The calendar descriptor with its rules unchanged, except that editing is governed by the
    /// OverrideCalendar security target.
    /// </summary>
    protected override SecurityTarget GetSecurityTarget() => SecurityTarget.OverrideCalendar;
  }
  #endregion

  #region BOCalendarPropertyDescriptor

  public abstract class BOCalendarPropertyDescriptor<TObject> :
      BOReferencePropertyDescriptor<TObject, AccountingCalendar> where TObject : IBOComponent {
    internal BOCalendarPropertyDescriptor(BOPropertyId id = null) : base(id ?? PropertyIds.Calendar) { }
    /// <summary>
    /// Undefined in every context when the data model lacks accounting calendar support; no
    /// validation is added beyond the base.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) =>
        !DataModel.SupportsAccountingCalendar;
  }
  #endregion
  #region BOProposalFactorPropertyDescriptor

  public abstract class BOProposalFactorPropertyDescriptor<TObject> :
      BOReferencePropertyDescriptor<TObject, Factor> where TObject : IBOComponent {
    /// <summary>
    /// Never undefined by this class. Every new value goes through BOProposalFactorRule after the
    /// inherited checks.
    /// </summary>
    internal BOProposalFactorPropertyDescriptor(BOPropertyId id) : base(id) { }
    protected override void EnsureValidValue(TObject component, BOPropertyValue<Factor> value) {
      base.EnsureValidValue(component, value);
      BOProposalFactorRule.EnsureValidValue(this, component, value.Value);
    }
  }
  #endregion
  #region BOProposalWorkSchedulePropertyDescriptor

  public abstract class BOProposalWorkSchedulePropertyDescriptor<TObject> :
      BOReferencePropertyDescriptor<TObject, WorkSchedule> where TObject : IBOComponent {
    internal BOProposalWorkSchedulePropertyDescriptor(BOPropertyId id) : base(id) { }
    /// <summary>
    /// Undefined in any context whose proposal has no work schedule table.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) =>
        context.Proposal.WorkScheduleTable == null;
    protected override void EnsureValidValue(TObject component, BOPropertyValue<WorkSchedule> value) {
      base.EnsureValidValue(component, value);
      // Runs after the inherited checks; the rule receives the value without an emptiness check
      // here.
      BOProposalWorkScheduleRule.EnsureValidValue(this, component, value.Value);
    }
  }
  #endregion
}
