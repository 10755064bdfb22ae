/*
 * Read-only bundle of Workspace, Library, Proposal and Project references.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IComponentContext
    {
        Workspace Workspace { get; }

        Library Library { get; }
        Proposal Proposal { get; }

        Project Project { get; }
    }
}
