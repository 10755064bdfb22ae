/*
 * Exposes a read-only parent whose type is chosen by TParent.
 */
namespace VALNOTEC.ProPricer.Model.General {
    public interface IParentProvider<TParent> {
        TParent Parent { get; }
    }
}
