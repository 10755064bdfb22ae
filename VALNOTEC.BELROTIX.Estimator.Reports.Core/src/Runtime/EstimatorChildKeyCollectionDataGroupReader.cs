/*
 * Adapts the generic child-key-collection group reader to the estimator runtime. Each sealed
 * override converts the incoming IDataContext with ToEstimatorContext and forwards it to a
 * matching Core method, or ReadValue overload, typed on EstimatorDataRuntimeContext, so subclasses
 * only ever see the estimator context. Subclasses must supply ReadValue and CreateKeyCore. The
 * other Core methods are optional and by default either do nothing or fall back to the base
 * behaviour. The default loader resolves IDataLoaderStore from the context and looks a loader up
 * by this reader's Name.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public abstract class EstimatorChildKeyCollectionDataGroupReader<TData, TParentData, TParentDataKey>
        : ChildKeyCollectionDataGroupReader<TData, TParentData, TParentDataKey>
    {
        public EstimatorChildKeyCollectionDataGroupReader(DataGroup group)
            : base(group)
        { }

        /// <summary>
        /// Sealed so subclasses cannot skip the conversion; they override the estimator-typed
        /// InitializeCore overload instead.
        /// </summary>
        protected sealed override void InitializeCore(IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            this.InitializeCore(dataReaderContext,estimatorContext);
        }

        protected virtual void InitializeCore(IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        { }

        protected sealed override void Prepare(TData source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            this.PrepareCore(source, dataReaderContext, estimatorContext);
        }

        protected virtual void PrepareCore(TData source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        { }

        protected sealed override void Read(TData source, DataGroupValues groupValue, IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            this.ReadCore(source, groupValue, dataReaderContext, estimatorContext);
        }

        protected virtual void ReadCore(TData source, DataGroupValues groupValue, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            // Calls base.Read rather than this.Read, because this.Read is the sealed override that
            // would call ReadCore again and recurse without end.
            base.Read(source, groupValue, dataReaderContext, context);
        }

        protected sealed override DataValue ReadValue(DataField field, TData source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            // Binds to the abstract overload below, because the argument's static type is
            // EstimatorDataRuntimeContext.
            return this.ReadValue(field, source, dataReaderContext, estimatorContext);
        }
        protected abstract DataValue ReadValue(DataField field, TData source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context);

        protected sealed override GroupKey CreateKey(TData source, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            return this.CreateKeyCore(source, estimatorContext);
        }
        protected abstract GroupKey CreateKeyCore(TData source, EstimatorDataRuntimeContext context);

        protected sealed override DataGroupValues CreateGroupValue(IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            return this.CreateGroupValueCore(estimatorContext);
        }

        protected virtual DataGroupValues CreateGroupValueCore(EstimatorDataRuntimeContext context)
        {
            return base.CreateGroupValue(context);
        }

        protected sealed override IDataLoader GetDataLoader(IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            return this.GetDataLoaderCore(estimatorContext);
        }

        protected virtual IDataLoader GetDataLoaderCore(EstimatorDataRuntimeContext context)
        {
            // The reader's Name is the lookup key, so it must match a registered DataLoaderName;
            // with DefaultDataLoaderStore an unknown name throws and each call creates a fresh
            // loader.
            return context.GetService<IDataLoaderStore>().GetDataLoader(this.Name);
        }

        protected sealed override async Task<object> GetDataFromSource(IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            return await this.GetDataFromSourceCore(estimatorContext);
        }
        protected virtual async Task<object> GetDataFromSourceCore(EstimatorDataRuntimeContext context)
        {
            // Awaits the base source fetch and hands it the converted context.
            return await base.GetDataFromSource(context);
        }
    }
}
