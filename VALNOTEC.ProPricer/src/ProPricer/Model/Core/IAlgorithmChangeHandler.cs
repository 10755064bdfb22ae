/*
 * Contract for objects that are notified of an algorithm change through a context argument.
 */
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IAlgorithmChangeHandler
    {
        void OnAlgorithmChanged(AlgorithmChangedContext context);
    }
}
