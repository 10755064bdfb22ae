/*
 * Base for the estimator structures. The sealed generic LoadCore converts the context with
 * DataUtils.ToEstimatorContext and passes it to an overload that subclasses override and that adds
 * nothing by default.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Schema;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Schema
{
    public class EstimatorDataSourceStructure : DataSourceStructure
    {
        public EstimatorDataSourceStructure(string name)
            :base(name)
        { }

        protected sealed override void LoadCore(IDataContext context)
        {
            LoadCore(DataUtils.ToEstimatorContext(context));
        }

        protected virtual void LoadCore(EstimatorDataRuntimeContext context)
        {
            //do nothing
        }
    }
}
