/*
 * Applies the shared notes replication to notes of OtherCost parents.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class OtherCostNotesReplicator : MaterialCostSourceNotesReplicator<OtherCost>
    {
    }
}
