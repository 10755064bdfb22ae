namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents information descriptor for a <see cref="Task"/> object.
    /// </summary>
    public interface ITaskInfoProvider
    {
        /// <summary>
        /// Gets the task reference.
        /// </summary>
        Task Task { get; }
    }
}
