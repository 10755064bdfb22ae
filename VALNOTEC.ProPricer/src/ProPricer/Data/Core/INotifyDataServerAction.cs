namespace VALNOTEC.ProPricer.Data.Core
{
    /// <summary>
    /// A synchronization context (for example a client's UI context) that is told when a round
    /// trip to the data server begins and ends, so that it can show the server is busy.
    /// </summary>
    public interface INotifyDataServerAction
    {
        void BeginAction(DataServerActionType type);

        void EndAction(DataServerActionType type);
    }
}
