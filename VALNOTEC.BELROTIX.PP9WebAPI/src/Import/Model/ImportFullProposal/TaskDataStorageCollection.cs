/*
 * Append-only storage of TaskDTO items; duplicates are kept because nothing is keyed.
 */
namespace VALNOTEC.BELROTIX.PP9WebAPI.Import.Model.ImportFullProposal
{
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.Core;
    using VALNOTEC.BELROTIX.PP9WebAPI.Import.DTOs;
    public sealed class TaskDataStorageCollection : DataStorageCollection<TaskDTO>
    {
        public TaskDataStorageCollection()
        {
        }
    }
}
