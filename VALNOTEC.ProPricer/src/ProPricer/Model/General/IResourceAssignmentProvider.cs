/*
 * Supplies the read-only title used through IResourceAssignment.Provider.
 */
namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceAssignmentProvider {
        string Title { get; }
    }
}
