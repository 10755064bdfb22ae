/*
 * Read-only access to a BandRateTable from the implementer.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBandRateTableProvider
    {
        BandRateTable BandRateTable { get; }
    }
}
