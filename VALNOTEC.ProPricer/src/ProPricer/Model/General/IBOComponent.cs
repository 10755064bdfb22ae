/*
 * Base contract exposing the underlying CoreObject as Component.
 */
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    public interface IBOComponent
    {
        CoreObject Component { get; }
    }
}
