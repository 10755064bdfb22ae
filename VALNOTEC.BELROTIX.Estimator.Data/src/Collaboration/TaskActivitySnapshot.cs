/*
 * Task feed snapshot; sealed, with no fields beyond the base feed's.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public sealed class TaskActivitySnapshot : ActivityFeedSnapshot
    {
    }
}
