namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines a material library component on the client side.</summary>
    public interface IMaterialLibraryComponent : ICoreComponent, ITrackableComponent, ISecureComponent {
        /// <summary>Defines the material library that contains the current applicable component.</summary>
        MaterialLibrary ParentMaterialLibrary { get; }
    }
}
