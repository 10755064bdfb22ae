namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The party on whose behalf business objects are edited; a null client stands for the
    /// default edit client.
    /// </summary>
    public interface IClient
    {
    }
}
