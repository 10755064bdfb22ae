namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// An edit manager whose edits are guarded by the users associated with the current workflow step.
    /// </summary>
    public interface IWorkflowAssociatedUserEditManager : IEditManager
    {
    }
}
