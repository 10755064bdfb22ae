/*
 * Contract for entity logging: it exposes a LogWriter and writes log entries for a parent object
 * or for a sub-item.
 */
using VALNOTEC.ProPricer.Model.General;
using System;

namespace VALNOTEC.ProPricer.Data.Replication
{
    internal interface IEntityLogService
    {
        LogWriter Log { get; }
        void WriteLog(Object parent);
        void WriteSubItemLog(Object item);
    }
}
