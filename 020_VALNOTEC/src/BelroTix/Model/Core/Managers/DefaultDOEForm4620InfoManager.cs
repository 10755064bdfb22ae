using VALNOTEC.BelroTix.Model.Core.EntityModels;
using VALNOTEC.BelroTix.Model.Core.Managers;

namespace VALNOTEC.BelroTix.Model.Core.Managers
{
    /// <summary>
    /// Points the shared form 4620 info manager at the default item within report defaults.
    /// </summary>
    internal sealed class DefaultDOEForm4620InfoManager : DOEForm4620InfoManager<ReportDefaults, DefaultDOEForm4620Info>
    {
        protected override ref DefaultDOEForm4620Info GetItemRef(ReportDefaults parent)
        { return ref parent.dOEForm4620InfoBInfo; }
    }
}
