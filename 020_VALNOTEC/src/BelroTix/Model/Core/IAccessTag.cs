using VALNOTEC.BelroTix.Data;
using VALNOTEC.BelroTix.Model.General;
using VALNOTEC.BelroTix.Model.Operations;

namespace VALNOTEC.BelroTix.Model.Core
{
    /// <summary>
    /// An access tag is identified by an id and ordered by its position.
    /// </summary>
    public interface IAccessTag
    {
        EntityId Id { get; }
        int Position { get; }
    }
}
