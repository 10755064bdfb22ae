namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// An edit manager whose edits are guarded by edit locks.
    /// </summary>
    public interface ILockEditManager : IEditManager
    {
    }
}
