/*
 * Public contract for an access tag, exposing an entity id and an integer position.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core
{
    public interface IAccessTag
    {
        EntityId Id { get; }
        int Position { get; }
    }
}
