namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides a method to restore defaults values for a container.
    /// </summary>
    public interface ISupportDefaults
    {
        /// <summary>
        /// Restores the default values for this container.
        /// </summary>
        void RestoreDefaults();
    }
}
