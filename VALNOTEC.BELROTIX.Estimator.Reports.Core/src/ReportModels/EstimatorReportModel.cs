/*
 * Base report model for the estimator that keeps a required service provider and resolves services
 * from it, including the data group reader store that the base model asks for.
 */
using System;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.Estimator.Reports.ReportModels
{
	public abstract class EstimatorReportModel : ReportModel
	{
		private readonly IServiceProvider provider;

		public EstimatorReportModel(string name, IServiceProvider provider)
			: base(name)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		protected T GetService<T>()
		{
			return provider.GetRequiredService<T>();
		}

		protected override IDataGroupReaderStore GetDataGroupReaderStore()
		{
			return GetService<IDataGroupReaderStore>();
		}

		/// <summary>
		/// Public read of a virtual flag that is true unless a subclass overrides it.
		/// </summary>
		public bool AllowSignificantSuppression => AllowSignificantSuppressionCore;

		protected virtual bool AllowSignificantSuppressionCore => true;
	}
}
