using VALNOTEC.BelroTix.Model.General;

namespace VALNOTEC.BelroTix.Model.Operations
{
    public sealed class DeleteArchivedOperation : LoggableEditClient
    {
        public DeleteArchivedOperation(IEditClient parent = null) : base(parent) { }

        /// <summary>
        /// Deletion is performed under this client so it is logged as part of this operation.
        /// </summary>
        public void Delete(BusinessEntity target)
        {
            target.Delete(this);
        }
    }
}
