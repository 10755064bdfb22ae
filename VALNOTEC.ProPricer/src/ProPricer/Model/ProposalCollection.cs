/*
 * Looks up proposals in a workspace collection by name, or by name and version. The public Find
 * and FindAll wrap their internal counterparts in a scope from OpenAccessibleScope.
 * FindAllInternal brings the edit indexes up to date when an edit is in progress and then queries
 * nameIndex, and FindInternal filters that result by version.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model
{
    public sealed class ProposalCollection : NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMCollection
    {
        internal SetBuffer<Proposal> openSet = new SetBuffer<Proposal>(0);

        internal ProposalCollection()
        {
        }

        internal new ProposalManager Manager
        {
            // The cast throws InvalidCastException if the base manager is not a ProposalManager.
            get { return (ProposalManager)base.Manager; }
        }

        public Proposal Find(string name, string version)
        {
            using (Workspace.SynchronizationScope s = this.OpenAccessibleScope())
            {
                return FindInternal(name, version);
            }
        }

        internal Proposal FindInternal(string name, string version)
        {
            foreach (Proposal proposal in FindAllInternal(name))
            {
                // The comparison is ordinal and case-insensitive, so version "a1" matches "A1".
                // The first match in FindAllInternal's order is returned, or null when none
                // matches.
                if (String.Equals(proposal.Version, version, StringComparison.OrdinalIgnoreCase))
                {
                    return proposal;
                }
            }
            return null;
        }

        public IEnumerable<Proposal> FindAll(string name)
        {
            using (Workspace.SynchronizationScope s = this.OpenAccessibleScope())
            {
                return FindAllInternal(name);
            }
        }

        internal IEnumerable<Proposal> FindAllInternal(string name)
        {
            // While editing, the indexes are updated first so the name lookup runs against the
            // current edit.
            if (IsEditing())
            {
                EditManager.UpdateIndexes(this);
            }
            return nameIndex.FindAll(name);
        }
    }
}
