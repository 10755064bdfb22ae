/*
 * Describes an assignment's origin by type and title, via IResourceAssignment.Source.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceAssignmentSource {
        ResourceAssignmentSourceType Type { get; }

        string Title { get; }
    }
}
