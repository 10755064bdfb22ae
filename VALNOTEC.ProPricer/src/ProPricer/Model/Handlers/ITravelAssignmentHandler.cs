namespace VALNOTEC.ProPricer.Model.Handlers
{
    /// <summary>
    /// Notified when a task-specific travel destination is created, so dependent calculations get
    /// rebuilt.
    /// </summary>
    public interface ITravelAssignmentHandler
    {
        /// <summary>
        /// When creating a task specific travel location, this provides notification to 
        /// flag the proposal as a sign to rebuild any calculations which require it (i.e. LOE).
        /// </summary>
        /// <param name="name">The name of the task specific location.</param>
        void OnCreateTaskSpecificDestination(string name);
    }
}
