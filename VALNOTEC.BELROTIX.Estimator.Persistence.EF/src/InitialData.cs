using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF
{
    /// <summary>
    /// The rows a new Estimator database starts with: the single company and report defaults rows
    /// (their stores update them, adding one when it is missing) and the system activity feed
    /// (fixed id SystemActivityRepository.FeedId). Rows already there are kept.
    /// </summary>
    public static class InitialData
    {
        public static void AddInitialData(this EstimatorDatabaseContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            if (!context.CompanyDataSet.Any())
            {
                context.CompanyDataSet.Add(DataHelper.GetData(
                    CompanyDefaults.Factory.Create(new EntityId(Guid.NewGuid()), new CompanyName(string.Empty)).GetSnapshot()));
            }

            if (!context.ReportDefaultsSet.Any())
            {
                var headLines = Enumerable.Range(0, 4).Select(_ => new HeadLine(string.Empty)).ToArray();
                context.ReportDefaultsSet.Add(DataHelper.GetData(
                    ReportDefaults.Factory.Create(new EntityId(Guid.NewGuid()), new ReportOptions(new ReportFooter(string.Empty), headLines)).GetSnapshot()));
            }

            // The system feed has no other source than itself.
            if (!context.SystemActivitySet.Any(a => a.Id == SystemActivityRepository.FeedId.Value))
            {
                context.SystemActivitySet.Add(new SystemActivityFeedData
                {
                    Id = SystemActivityRepository.FeedId.Value,
                    Source = SystemActivityRepository.FeedId.Value
                });
            }

            context.SaveChanges();
        }
    }
}
