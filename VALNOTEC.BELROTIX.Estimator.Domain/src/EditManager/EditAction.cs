namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The kind of change that an edit is started for.
    /// </summary>
    public enum EditAction
    {
        Create,
        Update,
        Delete,
        /// <summary>
        /// A follow-up change made after the edit that caused it.
        /// </summary>
        DeferredPostAction
    }
}
