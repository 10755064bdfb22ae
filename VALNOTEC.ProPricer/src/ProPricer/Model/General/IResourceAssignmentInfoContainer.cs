/*
 * Exposes a read-only ResourceAssignmentInfo held by the implementing object.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceAssignmentInfoContainer {
        ResourceAssignmentInfo ResourceAssignmentInfo { get; }
    }
}
