/*
 * Rate table that also exposes a typed collection of rate tables containing it.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    public interface IRateTable : ITable, IStandardObject, IIdProvider, ITimescaleProvider {
        IRateTableCollection<IRateTable> ParentCollection { get; }
    }
}
