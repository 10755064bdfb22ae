/*
 * Applies the shared notes replication to notes of Quote parents.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class QuoteNotesReplicator : MaterialCostSourceNotesReplicator<Quote>
    {
    }
}
