namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the client-side representation of a resource assignment object.</summary>
    public interface IResourceAssignment : ICoreObject, ITaskInfoProvider {
        /// <summary>
        /// Describes where the assignment comes from and which object provides it. Each of these
        /// exposes a title for display.
        /// </summary>
        IResourceAssignmentSource Source { get; }
        IResourceAssignmentProvider Provider { get; }

        ResourceAssignmentInfo Info { get; }

        /// <summary>
        /// The regular spread and the equivalent-heads spread are exposed side by side, so callers
        /// can read either one without converting between them.
        /// </summary>
        ResourceSpreadInfo Spread { get; }
        ResourceSpreadInfo EquivalentHeadsSpread { get; }
    }
}
