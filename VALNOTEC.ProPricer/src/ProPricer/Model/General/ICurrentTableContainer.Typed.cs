namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the container interface for a display object that supports containing "current" collections.</summary>
    public interface ICurrentTableContainer<TTable> : ICurrentTableContainer where TTable : class, ICurrentTable {
        /// <summary>Retrieves the current collection in the container.</summary>
        new TTable Current { get; }
    }
}
