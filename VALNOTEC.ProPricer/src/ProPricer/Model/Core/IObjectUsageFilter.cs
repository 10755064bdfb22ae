/*
 * Single hook that receives a BusinessEntity and a DequeBuffer of usage area info by ref, so it
 * can change the caller's buffer directly.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.General;
namespace VALNOTEC.ProPricer.Model.Core
{
    internal interface IObjectUsageFilter
    {
        void Process(BusinessEntity target, ref DequeBuffer<ObjectUsageAreaInfo> info);
    }
}
