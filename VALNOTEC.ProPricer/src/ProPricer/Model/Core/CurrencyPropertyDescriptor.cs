/*
 * Provides property descriptors for currency references. The base type adds one check after the
 * inherited ones: a non-empty currency must be enabled. The derived descriptor keeps two values
 * apart. The stored value comes from GetValueCore, and the actual value comes from
 * GetActualValueCore, read inside a synchronization scope. The library and proposal variants fall
 * back to the library or proposal currency when nothing is stored. A material currency is
 * undefined unless the library allows material multi-currency. A proposal currency is undefined
 * unless the proposal uses multi-currency, and the proposal's exchange rate table must support it.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
  #region BOCurrencyPropertyDescriptorBase

  public abstract class BOCurrencyPropertyDescriptorBase<TObject> : BOReferencePropertyDescriptor<TObject, Currency>
      where TObject : IBOComponent {
    internal BOCurrencyPropertyDescriptorBase(BOPropertyId id = null) : base(id ?? PropertyIds.Currency) { }
    protected override void EnsureValidValue(TObject component, BOPropertyValue<Currency> value) {
      base.EnsureValidValue(component, value);
      // An empty value skips the enabled check, so clearing the currency depends only on the
      // inherited rules.
      if (value.IsEmpty) { return; }
      if (!value.Value.Enabled) { throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.Currency_NotEnabled, false); }
    }
  }
  #endregion

  #region BOCurrencyPropertyDescriptor

  public abstract class BOCurrencyPropertyDescriptor<TObject> : BOCurrencyPropertyDescriptorBase<TObject>,
      IBOCurrencyPropertyDescriptor, IBOPropertyDescriptor<Currency> where TObject : IBOComponent,
      ICurrencyProvider {
    internal BOCurrencyPropertyDescriptor(BOPropertyId id = null) : base(id ?? PropertyIds.Currency) { }
    protected abstract Currency GetActualValueCore(TObject component);
    protected abstract Currency GetValueCore(TObject component);
    /// <summary>
    /// In a bare context the read-only flag is dynamic, so the answer comes from the per-component
    /// overload below. That overload makes the currency read-only exactly when BaseIsCalculable
    /// returns true for the component.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context) =>
        BOPropertyAttribute.Dynamic(true);
    protected override bool CoreIsReadOnly(TObject component) => BaseIsCalculable(component);
    protected override BOPropertyValue<Currency> CoreGetValue(TObject component) => GetValueCore(component);
    /// <summary>
    /// The component and value-support checks run inside the same synchronization scope as the
    /// subclass read, and the scope is disposed even if a check throws.
    /// </summary>
    public Currency GetActualValue(TObject component) {
      using (var scope = OpenSynchronizationScope(component)) {
        EnsureValidComponent(component);
        EnsureSupportsValue();
        return GetActualValueCore(component);
      }
    }
    /// <summary>
    /// This untyped entry point maps the IBOComponent to TObject with GetActualComponent, then
    /// reuses the typed path with its scope and checks.
    /// </summary>
    Currency IBOCurrencyPropertyDescriptor.GetActualValue(IBOComponent component) =>
        GetActualValue(GetActualComponent(component));
  }

  public abstract class BOLibraryCurrencyPropertyDescriptor<TObject> : BOCurrencyPropertyDescriptor<TObject>
      where TObject : IBOComponent, ICurrencyProvider {
    internal BOLibraryCurrencyPropertyDescriptor(BOPropertyId id = null) : base(id) { }
    /// <summary>
    /// A stored currency wins. A null stored value falls back to the library currency, so a
    /// component with no currency of its own reports its library's currency.
    /// </summary>
    protected override Currency GetActualValueCore(TObject component) => GetValueCore(component) ?? component.GetLibrary().Currency;
  }

  public abstract class BOMaterialCurrencyPropertyDescriptor<TObject> : BOLibraryCurrencyPropertyDescriptor<TObject>
      where TObject : IBOComponent, ICurrencyProvider {
    internal BOMaterialCurrencyPropertyDescriptor(BOPropertyId id = null) : base(id) { }
    /// <summary>
    /// The property is undefined in every context of a library whose EnableMaterialMultiCurrency is
    /// false.
    /// </summary>
    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) =>
        !context.Library.EnableMaterialMultiCurrency;
  }

  public abstract class BOProposalCurrencyPropertyDescriptor<TObject> : BOCurrencyPropertyDescriptor<TObject>
      where TObject : IBOComponent, ICurrencyProvider {
    internal BOProposalCurrencyPropertyDescriptor(BOPropertyId id = null) : base(id) { }
    /// <summary>
    /// Sealed, so subclasses cannot change this. Both arguments to Create get the same flag,
    /// derived from the proposal's UseMultiCurrency.
    /// </summary>
    protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) {
      bool isUndefined = !context.Proposal.UseMultiCurrency;
      return BOPropertyAttribute.Create(isUndefined, isUndefined);
    }
    /// <summary>
    /// Per component the property is never undefined; only the context overload above can make it
    /// undefined.
    /// </summary>
    protected override bool CoreIsUndefined(TObject component) => false;
    /// <summary>
    /// A null stored currency falls back to the component's proposal currency.
    /// </summary>
    protected override Currency GetActualValueCore(TObject component) => GetValueCore(component) ?? component.GetProposal().Currency;
    protected override void EnsureValidValue(TObject component, BOPropertyValue<Currency> value) {
      base.EnsureValidValue(component, value);
      if (value.IsEmpty) { return; }
      // This runs after the enabled check. A currency that the proposal's exchange rate table does
      // not support is rejected.
      if (!component.GetProposal().ExchangeRateTable.Supports(value.Value)) { throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.Currency_NotInProposalExchangeRateTable, false); }
    }
  }
  #endregion
}
