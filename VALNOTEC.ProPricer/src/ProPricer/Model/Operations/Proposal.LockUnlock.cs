/*
 * Option holders for locking and unlocking a proposal. Lock options include folders by default and
 * start with filters built with false. Unlock options start with filters built with true, plus
 * fresh duplicate options and parent folder override callbacks, and no log file.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.IO;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;

namespace VALNOTEC.ProPricer.Model.Operations
{
    public sealed class ProposalLockOptions
    {
        public ProposalLockOptions()
        {
            IncludeFolders = true;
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

        /// <summary>
        /// Filters, DuplicateOptions and ParentFolderOverrides have private setters, so callers
        /// configure these instances in place rather than replace them.
        /// </summary>
        public LibraryReplicationFilterSet Filters { get; private set; }
        public LibraryReplicationDuplicateOptionSet DuplicateOptions { get; private set; }
        public ParentFolderOverrideCallbackSet ParentFolderOverrides { get; private set; }
        public LogFile LogFile { get; set; }
    }
}
