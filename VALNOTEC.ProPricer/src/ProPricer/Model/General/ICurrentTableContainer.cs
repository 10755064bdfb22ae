namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the container interface for a display object that supports containing "current" collections.</summary>
    /// <see cref="ICurrentTable"/>
    public interface ICurrentTableContainer {
        /// <summary>Returns a value indicating whether the container supports 'current' locator or not.</summary>
        bool SupportsCurrent();

        /// <summary>Retrieves the current collection in the container.</summary>
        /// <remarks>This defines a virtual proprety that retrieves the current collection in the container. If this container does not support the 'current' locator, this property should return <i>null</i>.</remarks>
        ICurrentTable Current { get; }

    }
}
