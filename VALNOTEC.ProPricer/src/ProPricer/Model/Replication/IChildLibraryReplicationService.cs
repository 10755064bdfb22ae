/*
 * Executes from a source parent into a target parent, with flags for user selection and skipping;
 * because it is contravariant in TParent, a service for a base parent type can serve a derived
 * one.
 */
using VALNOTEC.ProPricer.Data.Replication;

namespace VALNOTEC.ProPricer.Model.Replication
{
    internal interface IChildLibraryReplicationService<in TParent> : IEntityLogService
    {
        void Execute(TParent sourceParent, TParent targetParent, bool userSelected, bool skipped);
    }
}
