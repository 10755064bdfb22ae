/*
 * Typed-parent form of StandardRateDefinition. It stores the parent and returns it both as the
 * business-object parent and as the rate provider, while default-rate support is answered by
 * StandardRateDefinitionInfo for the parent type.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    using VALNOTEC.ProPricer.Data.Core;

    public abstract class StandardRateDefinition<TParent> : StandardRateDefinition where TParent: BusinessEntity, VALNOTEC.ProPricer.Model.General.IStandardRateContainer
    {
        private protected StandardRateDefinition(TParent parent)
        {
            // Parent is assigned before PreInitialize runs, so GetParent and GetProvider already
            // return it during that call.
            this.Parent = parent;
            this.PreInitialize();
        }

        protected sealed override VALNOTEC.ProPricer.Model.General.BusinessObject GetParent() => 
            this.Parent;

        protected sealed override VALNOTEC.ProPricer.Model.General.IRateProvider GetProvider() => 
            this.Parent;

        public sealed override bool SupportsDefaultRate() => 
            StandardRateDefinitionInfo<TParent>.SupportsDefaultRate();

        public TParent Parent { get; }
    }
}
