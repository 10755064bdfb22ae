namespace VALNOTEC.ProPricer.Model.General
{
    public static partial class Extensions
    {
        /// <summary>
        /// Makes the client the current edit client until the scope is disposed, so edits made
        /// inside it go through that client.
        /// </summary>
        internal static EditClient.CurrentScope WithEditAccess(this IEditClient client)
        {
            return EditClient.CurrentScope.Open(client);
        }
    }
}
