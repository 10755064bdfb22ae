/*
 * Exposes an IComponentContext, the argument type taken by the per-context descriptor members.
 */
namespace VALNOTEC.ProPricer.Model.General
{
    public interface IComponentContextProvider
    {
        IComponentContext Context { get; }
    }
}
