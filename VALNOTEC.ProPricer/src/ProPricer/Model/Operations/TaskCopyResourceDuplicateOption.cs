/*
 * Lists four choices for handling duplicate resources when copying a task; Skip is 0, the default.
 */
namespace VALNOTEC.ProPricer.Model.Operations
{
    using Data;

    public enum TaskCopyResourceDuplicateOption
    {
        Skip,

        Overwrite,

        AddToExisting,

        Prompt,
    }
}
