namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Represents the display version of a server-side observable collection.</summary>
    public interface ICoreObservableCollection {
        /// <summary>
        /// Raised when the contents of the collection change, carrying the collection-specific
        /// change arguments rather than plain event arguments.
        /// </summary>
        event CoreCollectionChangedEventHandler Changed;
    }
}
