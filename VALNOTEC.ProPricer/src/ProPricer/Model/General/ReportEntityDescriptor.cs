using System;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// The report type a report class stands for, computed once per class in the static
	/// constructor.
	/// </summary>
	internal static class ReportEntityDescriptor<TEntity> where TEntity : BusinessEntity
	{
		public static readonly ReportType EntityType;

		static ReportEntityDescriptor()
		{
			// Exact type match only: batch reports are Batch, every other report is Regular.
			Type t = typeof(TEntity);
			ReportEntityDescriptor<TEntity>.EntityType = t == typeof(BatchReport) ? ReportType.Batch : ReportType.Regular;
		}
	}
}
