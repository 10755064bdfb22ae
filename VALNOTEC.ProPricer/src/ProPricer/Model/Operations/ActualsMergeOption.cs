/*
 * Lists three choices for merging actuals; Prompt is 0, so it is the default.
 */
namespace VALNOTEC.ProPricer.Model.Operations
{
    public enum ActualsMergeOption
    {
        Prompt,

        Skip,

        Convert,
    }
}
