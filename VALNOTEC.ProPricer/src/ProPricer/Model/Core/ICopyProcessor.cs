/*
 * Contract for entities that copy themselves into a target of the same type, using options derived
 * from CopyOptions.
 */
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICopyProcessor<T, TOptions> : ICopyable<T> where T : BusinessEntity, ICopyProcessor<T, TOptions> where TOptions : CopyOptions
    {
        void CopyTo(T target, TOptions options);
    }
}
