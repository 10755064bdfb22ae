namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>
    /// Links a client-side object to the client that produced it, so the object can fetch more data
    /// and service components through that client. Parents nest, and the top of the chain has a
    /// null parent.
    /// </summary>
    public interface IEditClient {
        /// <summary>The parent client that contains this object.</summary>
        /// <remarks>This property contains the parent client that contains this object if any; and null
        /// otherwise.</remarks>
        IEditClient Parent { get; }

        /// <summary>The proxy for the client that originated this object.</summary>
        /// <remarks>This member defines the exclusive client used to retrieve additional data.</remarks>
        IClient Client { get; }

        /// <summary>Retrieves the core service component from the parent client.</summary>
        /// <typeparam name="T">The type of the specified core service component to find.</typeparam>
        /// <remarks>This method retrieves the core service component of the specified type <typeparamref name="T"/> from the parent client that generated this object instance.</remarks>
        T GetServiceCore<T>() where T : class;
    }
}
