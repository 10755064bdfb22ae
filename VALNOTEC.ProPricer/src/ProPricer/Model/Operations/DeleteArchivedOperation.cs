/*
 * Deletes a given business entity by calling its Delete with this operation as the edit client.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
    public sealed class DeleteArchivedOperation : LoggableEditClient
    {
        public DeleteArchivedOperation(IEditClient parent = null) : base(parent) { }

        public void Delete(BusinessEntity target)
        {
            target.Delete(this);
        }
    }
}
