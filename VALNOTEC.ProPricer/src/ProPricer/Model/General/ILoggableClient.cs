namespace VALNOTEC.ProPricer.Model.General {
    /// <summary>Defines the interface for the client-side counterpart of a loggable object.</summary>
    public interface ILoggableClient {
        /// <summary>Defines whether this client has the log enabled or not.</summary>
        bool EnableLog { get; }
    }
}
