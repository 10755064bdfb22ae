/*
 * Holds one record of report default settings as a single string, keyed by a Guid Id.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public sealed class ReportDefaultsData
    {
        public Guid Id
        {
            get;
            set;
        }

        public string Settings
        {
            get;
            set;
        }
    }
}
