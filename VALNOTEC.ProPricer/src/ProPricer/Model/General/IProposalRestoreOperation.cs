namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// The service an edit client offers while it restores a proposal from its data: entries
    /// restored from data skip the checks made for entries entered by the user.
    /// </summary>
    internal interface IProposalRestoreOperation
    {
    }
}
