/*
 * Fixes the period of every effective-date property at a fresh one-day TimePeriod, for both a bare
 * context and a component. The period checks the base runs before reading the period do nothing
 * here.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
  #region BOEffectiveDatePropertyDescriptor

  public abstract class BOEffectiveDatePropertyDescriptor<TObject> :
      BODatePropertyDescriptor<TObject> where TObject : IBOComponent {
    internal BOEffectiveDatePropertyDescriptor(BOPropertyId id = null) :
        base(id ?? PropertyIds.EffectiveDate) { }
    public static TimePeriod Period { get => new TimePeriod(TimeUnit.Day); }
    /// <summary>
    /// Sealed and empty, so derived descriptors cannot add period checks; the period is always one
    /// day.
    /// </summary>
    protected sealed override void EnsureCanGetPeriod(IComponentContext context) { }
    protected sealed override void EnsureCanGetPeriod(TObject component) { }
    protected sealed override TimePeriod CoreGetPeriod(IComponentContext context) => Period;
    protected sealed override TimePeriod CoreGetPeriod(TObject component) => Period;
  }
  #endregion
}
