/*
 * Exposes an object's ResourceClass, as IResourceRateTableElement does.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IResourceClassProvider {
        ResourceClass ResourceClass { get; }
    }
}
