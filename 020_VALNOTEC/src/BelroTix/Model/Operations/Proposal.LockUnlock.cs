using VALNOTEC.Core;
using VALNOTEC.Core.IO;
using VALNOTEC.Core.Collections;
using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.Operations;
using VALNOTEC.BelroTix.Model.Replication;

namespace VALNOTEC.BelroTix.Model.Operations
{
    public sealed class ProposalLockOptions
    {
        public ProposalLockOptions()
        {
            IncludeFolders = true;
            // Lock filters start unset and unlock filters start set, so the two operations begin
            // with opposite defaults.
            Filters = new LibraryReplicationFilterSet(false);
        }

        public bool IncludeFolders { get; set; }
        public LibraryReplicationFilterSet Filters { get; private set; }
    }

    public sealed class ProposalUnlockOptions
    {
        public ProposalUnlockOptions()
        {
            Filters = new LibraryReplicationFilterSet(true);
            DuplicateOptions = new LibraryReplicationDuplicateOptionSet();
            ParentFolderOverrides = new ParentFolderOverrideCallbackSet();
        }

        public LibraryReplicationFilterSet Filters { get; private set; }
        public LibraryReplicationDuplicateOptionSet DuplicateOptions { get; private set; }
        public ParentFolderOverrideCallbackSet ParentFolderOverrides { get; private set; }
        /// <summary>
        /// Optional log for the unlock; may be left null.
        /// </summary>
        public LogFile LogFile { get; set; }
    }
}
