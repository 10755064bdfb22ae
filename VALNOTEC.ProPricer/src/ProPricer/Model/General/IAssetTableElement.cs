/*
 * Business object that exposes the AssetTable it belongs to as a read-only Parent.
 */
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IAssetTableElement: IBusinessObject
    {
        AssetTable Parent { get; }
    }
}
