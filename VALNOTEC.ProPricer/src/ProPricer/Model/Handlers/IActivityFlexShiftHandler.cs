namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Asked during an activity flex-shift to choose between keeping its detailed distribution or
    /// spreading evenly.
    /// </summary>
    public interface IActivityFlexShiftHandler
    {
        /// <summary>
        /// Determines whether flex-shifting should maintain any detailed work 
        /// distribution already defined for the activity.
        /// </summary>
        /// <returns>True to preserve distribution and fit to new range; false to redistribute equally over new range.</returns>
        bool KeepDetailDistribution();
    }
}
