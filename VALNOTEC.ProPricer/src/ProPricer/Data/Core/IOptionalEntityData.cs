/*
 * Contract that lets entity data report, through HasContent, whether it holds any content.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    internal interface IOptionalEntityData
    {
        bool HasContent();
    }
}
