/*
 * Internal current-table container that adds UpdateCurrent, which takes a table of reference type
 * TTable.
 */
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface ICoreCurrentTableContainer<TTable> : ICurrentTableContainer<TTable> where TTable : class, ICurrentTable
    {
        void UpdateCurrent(TTable item);
    }
}
