/*
 * Points the shared DOEForm4620InfoManager logic at the ReportDefaults field dOEForm4620InfoBInfo,
 * returned by reference so the base can read or replace it.
 */
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
    internal sealed class DefaultDOEForm4620InfoManager : DOEForm4620InfoManager<ReportDefaults, DefaultDOEForm4620Info>
    {
        protected override ref DefaultDOEForm4620Info GetItemRef(ReportDefaults parent)
        { return ref parent.dOEForm4620InfoBInfo; }
    }
}
