namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Client-side representation of a server-side ICoreObject.</summary>
    public interface ICoreObject : ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent {
        /// <summary>The collection that this display object is contained in, if any.</summary>
        CoreCollection ParentCollection { get; }

        /// <summary>The core object that this object represents.</summary>
        CoreObject Component { get; }

        /// <summary>Defines the description for the corresponding component.</summary>
        string ComponentDescription { get; }

        /// <summary>Defines the title for the corresponding component.</summary>
        string ComponentTitle { get; }
    }
}
