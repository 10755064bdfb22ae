/*
 * Applies the shared notes replication to notes of PurchaseOrder parents.
 */
namespace VALNOTEC.ProPricer.Model.Replication
{
    internal class PurchaseOrderNotesReplicator : MaterialCostSourceNotesReplicator<PurchaseOrder>
    {
    }
}
