/*
 * Supplies a name wrapped in Optional, so it may be absent.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceAssignmentAutoNumbersProvider {
        Optional<string> GetName();
    }
}
