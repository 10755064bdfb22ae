/*
 * Supplies a name that may be absent, wrapped in an Optional.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    #region Inteface: ITaskAutoNumbersProvider

    public interface ITaskAutoNumbersProvider
    {
        Optional<string> GetName();
    }

    #endregion
}
