/*
 * Read-only access to a BurdenPool from the implementer.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBurdenPoolProvider
    {
        BurdenPool BurdenPool { get; }
    }
}
