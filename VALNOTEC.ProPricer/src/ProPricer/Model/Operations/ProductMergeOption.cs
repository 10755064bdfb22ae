/*
 * Lists four choices for merging products; Skip is 0, so it is the default.
 */
namespace VALNOTEC.ProPricer.Model.Operations
{
    public enum ProductMergeOption
    {
        Skip,

        Replace,

        PromptOnDuplicate,

        PromptOnEach,
    }
}
