/*
 * Typed DataCollection of custom resource field assignments that adds no members of its own.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomResourceFieldAssignmentCollection : DataCollection<CustomResourceFieldAssignment>
    {
    }
}
