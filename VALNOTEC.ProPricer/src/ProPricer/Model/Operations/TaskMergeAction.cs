/*
 * Lists five task merge actions; unlike TaskMergeOption, it has AddWithNewName and Overwrite and
 * no prompt values.
 */
namespace VALNOTEC.ProPricer.Model.Operations
{
    public enum TaskMergeAction
    {
        Skip,

        Replace,

        AddWithNewName,

        AddToExisting,

        Overwrite
    }
}
