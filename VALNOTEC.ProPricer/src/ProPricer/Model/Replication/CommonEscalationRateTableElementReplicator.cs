/*
 * Looks up the target id of an escalation rate table element against a table the caller supplies.
 * Item processing is switched off, so this type only resolves ids and never copies elements.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal sealed class CommonEscalationRateTableElementReplicator : EscalationRateTableElementReplicator
    {
        private EscalationRateTable targetParent;

        protected override bool ShouldProcessItems(EscalationRateTable sourceParent, EscalationRateTable targetParent, bool userSelected)
        {
            return false;
        }
        
        protected override EscalationRateTable ResolveParent(EscalationRateTable source)
        {
            return targetParent;
        }

        public EntityId? ResolveId(EscalationRateTable targetParent, EntityId? sourceId)
        {
            // The parent is kept in a field only while this call runs. ResolveParent returns it
            // for any lookup made inside ResolveId(sourceId), and returns null outside such a
            // call.
            this.targetParent = targetParent;
            var targetEntityId = ResolveId(sourceId);
            this.targetParent = null;

            return targetEntityId;
        }
    }
}
