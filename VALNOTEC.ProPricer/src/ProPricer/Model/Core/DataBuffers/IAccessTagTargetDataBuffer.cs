/*
 * A ref property, so callers read and modify the stored AccessTagSet itself rather than a copy.
 */
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core.DataBuffers
{
    internal interface IAccessTagTargetDataBuffer
    {
        ref AccessTagSet AccessTagSet { get; }
    }
}
