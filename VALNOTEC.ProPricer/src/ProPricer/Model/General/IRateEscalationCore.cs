/*
 * Read-only escalation settings; unlike IRateEscalation, BaseDate here is nullable and nothing is
 * settable.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General {
    internal interface IRateEscalationCore : IRateSource {
        TimeFrame? BaseDate { get; }
        int Extend { get; }
        double? BaseRate { get; }

        int Step { get; }
        double Factor { get; }
    }
}
