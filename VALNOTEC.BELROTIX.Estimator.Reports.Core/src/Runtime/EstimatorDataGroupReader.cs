/*
 * Estimator counterpart of the plain DataGroupReader. Each sealed override turns the IDataContext
 * into an EstimatorDataRuntimeContext via ToEstimatorContext and passes it to an estimator-typed
 * Core method, so subclasses only see the estimator context. ReadValue and CreateKeyCore are
 * abstract. Read, group value creation and source fetching fall back to the base class, and the
 * data loader is found by Name through IDataLoaderStore.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public abstract class EstimatorDataGroupReader<TData> : DataGroupReader<TData>
    {
        public EstimatorDataGroupReader(DataGroup group)
            : base(group)
        { }

        /// <summary>
        /// Initialization reaches subclasses as the two-argument PrepareCore, not as an
        /// InitializeCore overload, so setup code belongs in that overload.
        /// </summary>
        protected sealed override void InitializeCore(IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            this.PrepareCore(dataReaderContext, estimatorContext);
        }

        /// <summary>
        /// Told apart from the per-item PrepareCore below only by its parameter list; it receives
        /// no source item.
        /// </summary>
        protected virtual void PrepareCore(IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        { }
        
        protected sealed override void Read(TData source, DataGroupValues groupValue, IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            this.ReadCore(source, groupValue, dataReaderContext, estimatorContext);
        }

        protected virtual void ReadCore(TData source, DataGroupValues groupValue, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        {
            // Targets base.Read directly; calling this.Read would re-enter the sealed override and
            // loop.
            base.Read(source, groupValue, dataReaderContext, context);
        }

        protected sealed override void Prepare(TData source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            this.PrepareCore(source, dataReaderContext, estimatorContext);
        }
        protected virtual void PrepareCore(TData source, IDataReaderContext dataReaderContext, EstimatorDataRuntimeContext context)
        { }

        protected sealed override DataValue ReadValue(DataField field, TData source, IDataReaderContext dataReaderContext, IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            // Binds to the abstract estimator-typed overload through the static type of the
            // argument.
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
            // Passes the estimator context where the base expects an IDataContext, so the base
            // works with the converted object.
            return base.CreateGroupValue(context);
        }

        protected sealed override IDataLoader GetDataLoader(IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            return this.GetDataLoaderCore(estimatorContext);
        }

        protected virtual IDataLoader GetDataLoaderCore(EstimatorDataRuntimeContext context)
        {
            // The store is asked for the loader registered under this reader's Name; the store's
            // lookup decides what happens when no loader has that name.
            return context.GetService<IDataLoaderStore>().GetDataLoader(this.Name);
        }

        protected sealed override async Task<object> GetDataFromSource(IDataContext context)
        {
            var estimatorContext = context.ToEstimatorContext();
            return await this.GetDataFromSourceCore(estimatorContext);
        }
        protected virtual async Task<object> GetDataFromSourceCore(EstimatorDataRuntimeContext context)
        {
            return await base.GetDataFromSource(context);
        }
    }
}
