/*
 * Contract for copying onto an existing instance of a reference type T.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Operations
{
    public interface ICopyable<T> where T : class
    {
        void CopyTo(T target);
    }
}
