/*
 * Outcome of a business-object edit operation: Abort is 0, Commit is 1 and Cancel is 2.
 */
namespace VALNOTEC.ProPricer.Model.Core
{
    public enum BOEditOperationResult
    {
        Abort,
        Commit,
        Cancel
    }
}
