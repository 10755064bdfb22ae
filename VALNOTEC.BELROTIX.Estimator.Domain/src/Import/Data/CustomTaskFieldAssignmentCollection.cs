/*
 * Custom task field assignments, with a check for whether any item targets a given field
 * definition.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomTaskFieldAssignmentCollection : DataCollection<CustomTaskFieldAssignment>
    {
        public bool Contains(Guid definition)
        {
            return GetItems().Any(d => d.Definition == definition);
        }
    }
}
