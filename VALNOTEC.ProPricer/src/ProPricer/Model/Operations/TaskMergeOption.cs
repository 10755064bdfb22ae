/*
 * Lists five task merge choices; an integer cast to TaskMergeAction does not keep names, because
 * AddToExisting is 2 here but 3 there.
 */
namespace VALNOTEC.ProPricer.Model.Operations
{
    public enum TaskMergeOption
    {
        Skip,

        Replace,

        AddToExisting,

        PromptOnDuplicate,

        PromptOnEach,
    }
}
