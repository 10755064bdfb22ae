namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// An edit manager whose edits are guarded by access tags.
    /// </summary>
    public interface IAccessTagEditManager : IEditManager
    {
    }
}
