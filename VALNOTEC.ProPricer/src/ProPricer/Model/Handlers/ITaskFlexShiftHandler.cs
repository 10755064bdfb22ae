namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Consulted when flex-shifting a task; also notified before actuals and FY factors are
    /// removed.
    /// </summary>
    public interface ITaskFlexShiftHandler
    {
        /// <summary>
        /// Determines if applying flex shifts should maintain the detailed distribution already
        /// stored on the task (if any) or spread the new effort evenly.
        /// </summary>
        /// <returns>true to maintain distribution and fit to the new range; false otherwise.</returns>
        bool KeepDetailDistribution();

        /// <summary>
        /// Notifies that flex-shifting will remove the task's actuals.
        /// </summary>
        void OnRemoveActuals();

        void OnRemoveFYFactors();
    }
}
