namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Provides open/close behavior.
    /// </summary>
    public interface ITrackableComponent
    {
        /// <summary>
        /// Opens an object.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes an object.
        /// </summary>
        void Close();
    }
}
