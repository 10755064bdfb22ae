namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side representation of a resource group assignment collection interface.</summary>
    /// <seealso cref="ResourceGroupAssignmentCollection{TObject}"/>
    /// <seealso cref="IResourceGroupAssignment"/>
    /// <seealso cref="ResourceGroupAssignment"/>
    /// <seealso cref="ResourceGroupAssignmentCollection"/>
    public interface IResourceGroupAssignmentCollection<out TObject> : IParentProvider<Task>, ICoreCollection<TObject> where TObject : class, IResourceGroupAssignment {
        /// <summary>Defines the parent task that contains this collection.</summary>
        new Task Parent { get; }
    }
}
