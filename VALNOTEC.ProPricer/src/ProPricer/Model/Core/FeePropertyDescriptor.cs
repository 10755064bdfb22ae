/*
 * Fee descriptors hold decimals with a fixed precision of 6 in any context. The override variant
 * reports the OverrideFee security target and is undefined everywhere when the data model lacks
 * burden rate override support.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core {
  #region BOFeePropertyDescriptor

  public abstract class BOFeePropertyDescriptor<TObject> : BODecimalPropertyDescriptor<TObject>
      where TObject : IBOComponent {
    /// <summary>
    /// Because it is private protected, only derived classes in this assembly can construct it; a
    /// null id falls back to PropertyIds.Fee.
    /// </summary>
    private protected BOFeePropertyDescriptor(BOPropertyId id = null) :
        base(id ?? PropertyIds.Fee) { }
    protected override int? CoreGetPrecision(IComponentContext context) => 6;
  }
  #endregion

  #region BOProposalFeeOverridePropertyDescriptor

  public abstract class BOProposalFeeOverridePropertyDescriptor<TObject> :
      BOFeePropertyDescriptor<TObject> where TObject : IBOComponent {
    private protected BOProposalFeeOverridePropertyDescriptor(BOPropertyId id = null) :
        base(id) { }
    protected override SecurityTarget GetSecurityTarget() => SecurityTarget.OverrideFee;

    protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context) => !DataModel.SupportsBurdenRateOverride;
  }
  #endregion
}
