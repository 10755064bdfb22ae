using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    /// <summary>
    /// A resource rate table (direct, band, composite, T&amp;M) as the model's own code sees it.
    /// </summary>
    internal interface ICoreResourceRateTable : IResourceRateTable
    {
    }
}
