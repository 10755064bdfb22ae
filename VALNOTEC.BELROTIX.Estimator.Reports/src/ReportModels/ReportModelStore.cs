using VALNOTEC.BELROTIX.Reports.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
    /// <summary>
    /// Builds each model by reflection with the constructor (string name, IServiceProvider
    /// provider).
    /// </summary>
    public class ReportModelStore : DefaultReportModelStore
    {
        private readonly IServiceProvider provider;
        public ReportModelStore(IServiceProvider provider, IReportModelTypeProvider modelTypeProvider)
            :base(modelTypeProvider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// A type without that constructor throws from Activator; a type that is not a ReportModel
        /// yields null.
        /// </summary>
        protected override ReportModel? CreateReportModel(string name, Type modelType)
            => (Activator.CreateInstance(modelType, name, provider) as ReportModel);
    }
}
