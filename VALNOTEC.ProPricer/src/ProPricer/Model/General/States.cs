/*
 * Declares combinable state bits and an enum with two workflow restriction values.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    [System.Flags]
    public enum StateFlags
    {
        /// <summary>
        /// Zero means no bits are set, so HasFlag(Uninitialized) is true for every value; test for
        /// it with equality instead.
        /// </summary>
        Uninitialized = 0,

        Initialized = 1,

        Disposed = 2,

        Attached = 4,

        New = 8,

        Persistent = 16,

        Opened = 32,

        Loaded = 64,

        Deleted = 128,

        Editing = 256,

        Pinned = 512,

        Referenced = 1024,

        Initializing = 2048,

        Disposing = 4096,

        Deleting = 8192,

        Updating = 16384,

        Undoing = 32768,

        Opening = 65536,

        Loading = 131072,

        Unloading = 262144,

        Refreshing = 524288,

        ContentEditing = 1048576,

        ContentChanging = 2097152,

        ContentReplacing = 4194304,

        TaskResourceAssignment = 8388608,

        InExternalUpdate = 16777216,

        Modified = 33554432,

        LoadingDefaults = 67108864,

        Validating = 134217728,

        Locking = 268435456,

        Unlocking = 536870912,

        /// <summary>
        /// Each member is a separate power of two, up to bit 30 here; for example, Opened | Loaded
        /// = 32 | 64 = 96.
        /// </summary>
        Hidden = 1073741824,
    }

    public enum WorkflowRestrictionType
    {
        Open,

        Locked,
    }
}
