/*
 * Keeps the report settings as an aggregate around one ReportOptions value and moves them to and
 * from a ReportDefaultsSnapshot. The constructor and Update both refuse a null ReportOptions, so
 * Settings is never null, and GetSnapshot leaves the conversion of the options to ReportOptions
 * itself.
 */
using VALNOTEC.BELROTIX.Estimator.Data.SystemSettings;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.SystemSettings.Model
{
    public sealed class ReportDefaults :
        AggregateRoot
    {
        private ReportOptions settings;

        private ReportDefaults(EntityId id, ReportOptions settings) : base(id)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public ReportOptions Settings => settings;

        public void Update(ReportOptions settings)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public ReportDefaultsSnapshot GetSnapshot()
        {
            return new ReportDefaultsSnapshot
            {
                Id = id,
                Settings = settings.GetSnapshot()
            };
        }

        public static class Factory
        {
            public static ReportDefaults Create(EntityId Id, ReportOptions settings)
            {
                return new ReportDefaults(Id, settings);
            }

            public static ReportDefaults CreateFrom(ReportDefaultsSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // Rebuilds the options from the snapshot. The stored footer text is cast to
                // ReportFooter, and each stored headline string is wrapped in a new HeadLine, in
                // the same order.
                ReportOptions settings = new ReportOptions((ReportFooter)snapshot.Settings?.ReportFooter,
                    snapshot.Settings?.HeadLines.Select(x => new HeadLine(x)).ToArray());
                return new ReportDefaults(snapshot.Id, settings);
            }
        }
    }
}
